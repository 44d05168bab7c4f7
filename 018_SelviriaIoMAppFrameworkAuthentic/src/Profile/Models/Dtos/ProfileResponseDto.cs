/*
 * JSON shape of a profile reply, mapping service, attributes, id and client_id fields onto
 * immutable properties.
 */
using Newtonsoft.Json;

namespace Selviria.IoM.AppFramework.Authentication.Profile.Models.Dtos
{
    public class ProfileResponseDto
    {
        public ProfileResponseDto(string service, ProfileDto user, string id, string clientId)
        {
            Service = service;
            User = user;
            Id = id;
            ClientId = clientId;
        }

        [JsonProperty("service")] public string Service { get; }

        /// <summary>
        /// The JSON field "attributes" is exposed as User.
        /// </summary>
        [JsonProperty("attributes")] public ProfileDto User { get; }

        [JsonProperty("id")] public string Id { get; }

        [JsonProperty("client_id")] public string ClientId { get; }
    }
}
