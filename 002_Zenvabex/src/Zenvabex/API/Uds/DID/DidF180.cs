/*
 * Holds the boot software identification record for identifier 0xF180 as a list of SoftwareModule
 * entries. The list starts empty, and callers fill it through the list itself, since only its
 * setter is private.
 */
using System.Collections.Generic;


namespace Zenvabex.API.Uds.DID
{
    public class DidF180 : IDiagnosticIdentifier
    {
        /// <summary>
        /// Public index constants 0 and 1; nothing in this class reads them.
        /// </summary>
        public const int SELVIRIA_BM_INDEX = 0;
        public const int SELVIRIA_FBL_INDEX = 1;

        public const ushort DATA_IDENTIFIER = 0xF180;
        private const string UID = "BootSoftwareIdentification";

        public DidF180()
        {
            Modules = new List<SoftwareModule>();
        }

        public ushort DID
        {
            get
            {
                return DATA_IDENTIFIER;
            }
        }

        public List<SoftwareModule> Modules { get; private set; }

        public string Uid
        {
            get
            {
                return UID;
            }
            set
            { }
        }
    }
}
