using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Refit;

namespace SpreaderToolbox.API.Profiling;

/// <summary>
/// Json.NET content for the Refit clients (the DTOs carry Json.NET attributes). Each serialisation
/// and deserialisation is timed as a step of <see cref="Profiler.Current"/>, unless profiling is off.
/// </summary>
public sealed class ProfilingJsonContentSerializer : IHttpContentSerializer
{
    /// <summary>
    /// CreateDefault reads JsonConvert.DefaultSettings once, here, while SerializeObject reads them
    /// on every call; changing them later affects serialisation only.
    /// </summary>
    private static readonly JsonSerializer Serializer = JsonSerializer.CreateDefault();
    private readonly bool profile;

    public ProfilingJsonContentSerializer() : this(true)
    {
    }

    internal ProfilingJsonContentSerializer(bool profile)
    {
        this.profile = profile;
    }

    public HttpContent ToHttpContent<T>(T item)
    {
        // Null when profiling is off; the step ends on return.
        using var section = profile ? Profiler.Current.Step($"Serializing {typeof(T).Name}") : null;
        return new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
    }

    public async Task<T?> FromHttpContentAsync<T>(HttpContent content, CancellationToken cancellationToken = default)
    {
        using var section = profile ? Profiler.Current.Step($"Deserializing {typeof(T).Name}") : null;
        // The timed step also covers the wait for the response stream.
        using var reader = new JsonTextReader(new StreamReader(await content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false)));
        return Serializer.Deserialize<T>(reader);
    }

    public string? GetFieldNameForProperty(PropertyInfo propertyInfo)
    {
        // Inherited attributes count; a property without one gives null.
        return propertyInfo.GetCustomAttribute<JsonPropertyAttribute>(true)?.PropertyName;
    }
}
