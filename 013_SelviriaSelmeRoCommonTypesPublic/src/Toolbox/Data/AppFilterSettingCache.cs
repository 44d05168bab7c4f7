/*
 * A cached snapshot that pairs a filter element with a list of spread settings for one machine
 * type, stamped with a Unix time. Every property uses the same lowercase name in both BSON and
 * JSON. Identity is the pair of Id and AppFilterSettingCacheId, and equality and hashing both use
 * it.
 */
using System;
using System.Collections.Generic;
using MongoDB.Bson.Serialization.Attributes;
using Newtonsoft.Json;

namespace Selviria.SelmeRo.CommonTypes.Public.Toolbox.Data
{
    public class AppFilterSettingCache
    {
        [BsonElement("id")]
        [JsonProperty("id")]
        public string Id { get; set; }

        [BsonElement("appFilterSettingCacheId")]
        [JsonProperty("appFilterSettingCacheId")]
        public int AppFilterSettingCacheId { get; set; }

        /// <summary>
        /// Stored as a plain long, and nothing here converts it to a date.
        /// </summary>
        [BsonElement("unixTimeStamp")]
        [JsonProperty("unixTimeStamp")]
        public long UnixTimeStamp { get; set; }

        [BsonElement("machineType")]
        [JsonProperty("machineType")]
        public string MachineType { get; set; }

        [BsonElement("appFilterElementCache")]
        [JsonProperty("appFilterElementCache")]
        public CommonTypes.Public.Stofflabor.Common.AppFilterElement AppFilterElementCache { get; set; }

        [BsonElement("spreadSettingsCache")]
        [JsonProperty("spreadSettingsCache")]
        public List<CommonTypes.Public.Stofflabor.SpreadSetting> SpreadSettingsCache { get; set; }

        public override bool Equals(object obj)
        {
            return Equals(obj as AppFilterSettingCache);
        }

        /// <summary>
        /// string.Equals counts two null Ids as equal. The other cached fields are ignored, so two
        /// caches with different contents but the same Id and numeric id compare equal.
        /// </summary>
        private bool Equals(AppFilterSettingCache appFilterSettingCache)
        {
            return appFilterSettingCache != null
                && string.Equals(appFilterSettingCache.Id, Id)
                && appFilterSettingCache.AppFilterSettingCacheId == AppFilterSettingCacheId;
        }

        /// <summary>
        /// A null Id adds nothing to the concatenated string, so (null, 7) hashes from "7".
        /// Different pairs can build the same string, for example ("a", 112) and ("a1", 12) both
        /// give "a112".
        /// </summary>
        public override int GetHashCode()
        {
            return (Id + AppFilterSettingCacheId.ToString()).GetHashCode();
        }
    }
}
