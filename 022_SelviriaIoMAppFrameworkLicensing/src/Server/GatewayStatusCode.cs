/*
 * Outcome categories of a licensing gateway call, success included.
 */
namespace Selviria.IoM.AppFramework.Licensing.Server
{
  public enum GatewayStatusCode
  {
    OK,
    AUTHORIZATION_FAILED,
    NOT_FOUND,
    SERVER_ERROR,
    REQUEST_FAILED,
    ERROR_RESPONSE,
    DESERIALIZATION_FAILED
  }
}
