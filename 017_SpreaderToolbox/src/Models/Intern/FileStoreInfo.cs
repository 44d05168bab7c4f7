using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Xamarin.Forms;
using LiteDB;

namespace SpreaderToolbox.Models.Intern
{
    /// <summary>
    /// Links a document in local storage to its counterpart on the server.
    /// </summary>
    public class FileStoreInfo
    {
        //id des Dokuments im lokalen Speicher
        public string liteDBId { get; set; }    
        //id des Dokuments auf dem Server
        public string id { get; set; }          

        public DateTime createdAt { get; set; }
    }
}
