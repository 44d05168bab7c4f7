/*
 * Failure categories of the JSON API client, from missing tokens to deserialization.
 */
namespace Selviria.IoM.AppFramework.Licensing.Server.JsonApi
{
  public enum ClientErrorCode
  {
    ACCESS_TOKEN_MISSING,
    ACCESS_TOKEN_INVALID,
    REQUEST_FAILED,
    ERROR_RESPONSE,
    NON_SUCCESS_HTTP_STATUS_CODE,
    DESERIALIZATION_FAILED
  }
}
