/*
 * Records an app version string such as "4.2.1 (74)", together with the time it was tracked and an
 * id.
 */
using System;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Common.AppDataSync
{
    public class AppVersionInfo
    {
        public string id { get; set; }
        /// <example>
        /// 4.2.1 (74)
        /// </example>
        public string version { get; set; }
        /// <example>
        /// 2021-07-10T00:00:00.000Z
        /// </example>
        public DateTime trackedAt { get; set; }
    }
}
