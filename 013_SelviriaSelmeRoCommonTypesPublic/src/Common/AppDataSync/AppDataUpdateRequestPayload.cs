/*
 * Obsolete request body for an app data update. It carries a user name, a token and a language. It
 * also carries machine profiles and id-plus-revision references to material tests and spread
 * settings.
 */
using System;
using System.Collections.Generic;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;

namespace Selviria.SelmeRo.CommonTypes.Public.Common.AppDataSync
{
    [Obsolete]
    public class AppDataUpdateRequestPayload
    {
        public string userName { get; set; }
        public string token { get; set; }
        public List<MachineProfile> machineProfiles { get; set; }
        public List<DbRefLite> materialTests { get; set; }
        public List<DbRefLite> spreadSettings { get; set; }
        public string language { get; set; }
    }
}
