/*
 * Wraps a payload under the JSON "attributes" key, with no id or type member alongside it.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;


namespace Selviria.IoM.AppFramework.Licensing.Server.Dto
{
  [ExcludeFromCodeCoverage]
  internal sealed class UnidentifiableResource<T>
    where T : class
  {

    public UnidentifiableResource (T attributes)
    {
      Attributes = attributes;
    }


    [JsonProperty ("attributes")]
    public T Attributes
    {
      get;
    }
  }
}
