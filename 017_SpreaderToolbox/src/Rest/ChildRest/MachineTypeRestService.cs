/*
 * Fetches machine type settings from the toolbox web API, either with a GET by type name or by
 * posting a QR key description. Both calls obtain an authorised client from the base class and
 * check the response status. They then read the body stream into bytes and then a string, and
 * deserialize it with Newtonsoft.Json. Any exception is logged by its message only and turned into
 * a null result instead of propagating.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Selviria.SelmeRo.CommonTypes.Public.Common.ShareKeyData;
using Selviria.SelmeRo.CommonTypes.Public.Stammdaten;
using Newtonsoft.Json;
using SpreaderToolbox.DependencyServices.RestInterfaces;
using SpreaderToolbox.DependencyServices.ServiceInterfaces;
using SpreaderToolbox.Models.Intern;
using SpreaderToolbox.Models.Intern.EnhancedCommonTypes;
using SpreaderToolbox.Synchronization.Authentication;

namespace SpreaderToolbox.Rest.ChildRest
{
    public class MachineTypeRestService : BaseRestService<MachineType>, IMachineTypeRestService
    {
        /// <summary>
        /// Passes the machine-type endpoint on the host from Constants.BaseUrlProd to the base
        /// service; the two methods below build their own machine-type-set URLs instead.
        /// </summary>
        public MachineTypeRestService(ITokenService tokenService, ILogger logger) : base($"https://{Constants.BaseUrlProd}/toolbox/api/machine-type", tokenService, logger)
        {
        }

        /// <summary>
        /// get setting by machine type
        /// </summary>
        /// <param name="type">machinetype for the request</param>
        /// <returns>Machine type</returns>
        public async Task<MachineTypeSetEnhanced> GetByMachineType(string type)
        {
            MachineTypeSetEnhanced result = null;
            try
            {
                var client = await CreateClientWithCredentials();

                // The type string is placed directly as the last path segment.
                var responseMessage = await client.GetAsync($"https://{Constants.BaseUrlProd}/toolbox/api/machine-type-set/{type}");
                ErrorIfnotSuccesState(responseMessage);
                result = JsonConvert.DeserializeObject<MachineTypeSetEnhanced>(ConvertByteToString(ReadStreamToByte(await responseMessage.Content.ReadAsStreamAsync())));

                return result;

            }
            catch (HttpRequestException httpReqEx)
            {
                // Http Exception may contain sensible data
                _logger.WriteLineTime(httpReqEx.Message);
                // Only the exception message is logged, and the caller receives the initial null.
                return result;
            }
            catch (Exception ex)
            {
                _logger.WriteLineTime(ex.Message);
                return result;
            }
        }


        /// <summary>
        /// Post QrKey to API for getting MachineType
        /// </summary>
        /// <param name="keyInfo">Key with given machine type</param>
        public async Task<(MachineTypeSetEnhanced Key, KeyDto Value)> GetMachineTypeByQr(KeyInfo keyInfo)
        {
            try
            {
                var client = await CreateClientWithCredentials();
                var json = JsonConvert.SerializeObject(keyInfo);
                // A null encoding makes StringContent use UTF-8, and the media type marks the body
                // as JSON.
                var stringContent = new StringContent(json, null, "application/json");

                var responseMessage = await client.PostAsync($"https://{Constants.BaseUrlProd}/toolbox/api/machine-type-set/qr-sync", stringContent);
                ErrorIfnotSuccesState(responseMessage);
                // The response must be a serialized key-value pair, a JSON object with Key and
                // Value members: the settings set under Key and the key data under Value.
                var content = JsonConvert.DeserializeObject<System.Collections.Generic.KeyValuePair<MachineTypeSetEnhanced, KeyDto>>(ConvertByteToString(ReadStreamToByte(await responseMessage.Content.ReadAsStreamAsync())));
                return (content.Key, content.Value);
            }
            catch (HttpRequestException httpReqEx)
            {
                // Http Exception may contain sensible data
                _logger.WriteLineTime(httpReqEx.Message);
                // Both tuple members are null on any failure, so callers can test either one.
                return (null, null);
            }
            catch (Exception ex)
            {
                _logger.WriteLineTime(ex.Message);
                return (null, null);
            }
        }
    }
}
