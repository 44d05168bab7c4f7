// Stand-in for the four servers the app talks to, on this machine's loopback only, one port each (the app's
// LOCAL endpoints): the toolbox REST API (/toolbox/api/..., answers from BackendStore), the OAuth2 sign-in server
// (/cas/oauth2.0/..., one test user), the licence gateway (always no licence) and the MQTT broker (MQTTnet.Server, TLS).
// Options (all optional): --api-port 5080 --signin-port 5081 --licence-port 5082 --mqtt-port 8883 --data DIR --ca-file FILE
// --seed FILE --user tester --password spreader --email tester@mail.example --client-id ID (unset = any client)
// --api-user "<user-name>" --api-password "<password>" --db-password "<DB_ENCRYPTION_KEY>" --token-lifetime 3600
using System.Collections.Concurrent;
using System.Net;
using System.Numerics;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Backend;
using MQTTnet.Server;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Selviria.IoM.AppFramework.Authentication.OAuth2.Models.Dtos;
using Selviria.SelmeRo.CommonTypes.Public.Common.ShareKeyData;
using Selviria.SelmeRo.CommonTypes.Public.Stofflabor.Common;
using Selviria.SelmeRo.CommonTypes.Public.Toolbox.DTOs;

// Options come from the command line only (not from environment variables such as USER).
var options = new ConfigurationBuilder().AddCommandLine(args).Build();
string Option(string name, string fallback) => options[name] ?? fallback;
var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);

var apiPort = int.Parse(Option("api-port", "5080"));
var signInPort = int.Parse(Option("signin-port", "5081"));
var licencePort = int.Parse(Option("licence-port", "5082"));
var mqttPort = int.Parse(Option("mqtt-port", "8883"));
var dataFolder = Option("data", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SpreaderToolbox.Backend"));
var caFile = Option("ca-file", Path.Combine(dataFolder, "spreadertoolbox-backend-ca.crt"));
var (userName, password, email) = (Option("user", "tester"), Option("password", "spreader"), Option("email", "tester@mail.example"));
var (apiUser, apiPassword) = (Option("api-user", "<user-name>"), Option("api-password", "<password>"));
var clientId = Option("client-id", null);
var tokenLifetime = int.Parse(Option("token-lifetime", "3600"));
Directory.CreateDirectory(dataFolder);

var store = new BackendStore(Option("seed", Path.Combine(AppContext.BaseDirectory, "seed.json")), dataFolder, Option("db-password", "<DB_ENCRYPTION_KEY>"));
var tokens = new ConcurrentDictionary<string, (string Subject, bool Refresh, DateTimeOffset Until)>();
// Each start makes a CA of its own name and CRL path, so no client holds a CRL of an earlier one in its cache.
var startStamp = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
var caName = $"SpreaderToolbox Backend stand-in CA {startStamp}";
var crlPath = $"/ca-{startStamp}.crl";
var (ca, leaf, crl) = Certificates.Make(caName, $"http://localhost:{apiPort}{crlPath}");
Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(caFile))!);
File.WriteAllText(caFile, ca.ExportCertificatePem());

builder.WebHost.ConfigureKestrel(kestrel =>
{
    foreach (var port in new[] { apiPort, signInPort, licencePort }.Distinct()) kestrel.ListenLocalhost(port);
});
var app = builder.Build();

// Tokens: random values kept in memory with their subject and end of validity.
string NewToken(string subject, bool refresh, int seconds)
{
    var value = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    tokens[value] = (subject, refresh, DateTimeOffset.UtcNow.AddSeconds(seconds));
    return value;
}
string Subject(string token, bool refresh) =>
    token != null && tokens.TryGetValue(token, out var t) && t.Refresh == refresh && t.Until > DateTimeOffset.UtcNow ? t.Subject : null;
string Bearer(HttpRequest request) =>
    request.Headers.Authorization.ToString() is var header && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : null;

static IResult Json(object value, int status = 200, string contentType = "application/json") =>
    Results.Text(JsonConvert.SerializeObject(value, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }), contentType, Encoding.UTF8, status);
static async Task<T> Body<T>(HttpRequest request)
{
    using var reader = new StreamReader(request.Body);
    try { return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync()); }
    catch (JsonException) { return default; }
}

// Every call is logged; the API and the licence gateway want a bearer token this server issued.
app.Use(async (context, next) =>
{
    var path = context.Request.Path;
    var guarded = (path.StartsWithSegments("/toolbox/api") && !path.StartsWithSegments("/toolbox/api/users/authenticate"))
                  || context.Connection.LocalPort == licencePort;
    if (guarded && Subject(Bearer(context.Request), false) == null) context.Response.StatusCode = StatusCodes.Status401Unauthorized;
    else await next();
    Console.WriteLine($"{context.Request.Method} {path}{context.Request.QueryString} -> {context.Response.StatusCode}");
});

app.MapGet(crlPath, () => Results.Bytes(crl, "application/pkix-crl")).RequireHost($"*:{apiPort}");
var api = app.MapGroup("/toolbox/api").RequireHost($"*:{apiPort}");
var signIn = app.MapGroup("/cas/oauth2.0").RequireHost($"*:{signInPort}");
var licensing = app.MapGroup("").RequireHost($"*:{licencePort}");

// ---- Sign-in (OAuth2): password and refresh grants, and the profile for the access token.
IResult OAuthError(string error, string description, int status = 400) =>
    Json(new { error, error_description = description }, status);
signIn.MapPost("/accessToken", async (HttpRequest request) =>
{
    if (!request.HasFormContentType) return OAuthError("invalid_request", "form body expected");
    var form = await request.ReadFormAsync();
    if (clientId != null && form["client_id"] != clientId) return OAuthError("invalid_client", "unknown client", 401);
    string subject;
    switch ((string)form["grant_type"])
    {
        case "password":
            if (string.IsNullOrEmpty(form["username"]) || string.IsNullOrEmpty(form["password"])) return OAuthError("invalid_request", "username and password required");
            if (!string.Equals(form["username"], userName, StringComparison.OrdinalIgnoreCase) || form["password"] != password)
                return OAuthError("invalid_grant", "bad credentials");
            subject = userName;
            break;
        case "refresh_token":
            subject = Subject(form["refresh_token"], true);
            if (subject == null) return OAuthError("invalid_grant", "refresh token unknown or expired");
            tokens.TryRemove(form["refresh_token"]!, out _);
            break;
        default:
            return OAuthError("unsupported_grant_type", "password and refresh_token only");
    }
    return Json(new Dictionary<string, object>
    {
        ["access_token"] = NewToken(subject, false, tokenLifetime), ["token_type"] = "bearer", ["expires_in"] = tokenLifetime,
        ["refresh_token"] = NewToken(subject, true, 30 * 24 * 3600),
    });
});
signIn.MapGet("/profile", (string access_token) =>
{
    var subject = Subject(access_token, false);
    if (subject == null || subject == apiUser) return OAuthError("invalid_token", "access token unknown or expired", 401);
    var attributes = (JObject)store.Profile.DeepClone();
    attributes["username"] = subject;
    attributes["email"] = email;
    return Json(new { service = "spreadertoolbox", id = subject, client_id = clientId ?? "any", attributes });
});

// ---- Licence gateway (JSON:API): every query is answered with no licence.
IResult NoLicence() => Json(new { data = Array.Empty<object>(), meta = new { version = 1 } }, 200, "application/vnd.api+json");
licensing.MapPost("/licences/type/{type}", (string type) => NoLicence());
licensing.MapPost("/licenses/all/machine", NoLicence);

// ---- The toolbox REST API.
api.MapPost("/users/authenticate", async (HttpRequest request) =>
{
    var user = await Body<User>(request);
    if (user?.userName != apiUser || user.passwort != apiPassword) return Results.Unauthorized();
    return Json(new AccessTokenExchange(NewToken(user.userName, false, tokenLifetime), null, tokenLifetime));
});
api.MapPost("/update-check/check-for-sync-updates", async (HttpRequest request) =>
    await Body<UpdateCheckRequest>(request) is { } check ? Json(store.UpdateCheck(check)) : Results.BadRequest());
api.MapGet("/basic-sync", (string language) => Json(store.BasicSync(language)));
api.MapPost("/data-sync", async (HttpRequest request) =>
    await Body<MachineProfileRequest>(request) is { } profile && store.MachineProfileSync(profile) is { } answer ? Json(answer) : Results.BadRequest());
api.MapGet("/data-sync/download-database", (string filename) =>
    store.DatabasePath(filename) is { } path ? Results.File(path, "application/octet-stream", filename) : Results.NotFound());
api.MapPost("/app-sync/supported-countries", async (HttpRequest request) =>
    Json(store.SupportedCountries(await Body<List<string>>(request))));
api.MapGet("/machine-type-set/{type}", (string type) =>
    store.MachineTypeSet(type) is { } set ? Json(set) : Results.NotFound());
// The body is a QrSyncDto from the QR service, or a bare KeyInfo from the older rest service.
// An unknown or expired key is answered with an empty pair: the app reads a missing Key as a key it can't use.
api.MapPost("/app-sync/qr-sync-material", async (HttpRequest request) =>
{
    var body = await Body<JObject>(request);
    var sync = body?["keyInfo"] != null ? body.ToObject<QrSyncDto>() : new QrSyncDto { KeyInfo = body?.ToObject<KeyInfo>() };
    return Json(store.QrSync(sync?.KeyInfo?.publicKey, sync?.Countries) ?? default);
});
api.MapPost("/app-sync/qr-daily-check", async (HttpRequest request) =>
    Json(store.InvalidKeys(await Body<List<KeyDto>>(request))));
api.MapGet("/diaries", (string diaryId, bool? fullHistory) =>
    store.Diary(diaryId, fullHistory ?? false) is { } diary ? Json(diary) : Results.NotFound());
api.MapPost("/diaries", async (HttpRequest request) =>
{
    if (await Body<Diary>(request) is not { } diary) return Results.BadRequest();
    store.PostDiary(diary);
    return Results.Ok();
});
api.MapGet("/diaries/all-by-machine", (string machineNumber) => Json(store.DiariesByMachine(machineNumber)));
api.MapGet("/active-diaries/machine", (string machineNumber) =>
    store.ActiveDiary(machineNumber) is { } active ? Json(active) : Results.NotFound());
api.MapGet("/file-storages/sized-image/{id}/{width:int}/{height:int}", (string id, int width, int height) =>
    store.Image(id, width, height) is { } image ? Results.Bytes(image.Data, image.Type) : Results.NotFound());
api.MapPost("/file-storages/easycheck/{gray}", async (string gray, HttpRequest request) =>
    bool.TryParse(gray, out var isGray) && store.StoreImage(await Body<EasycheckImage>(request), isGray) ? Results.Ok() : Results.BadRequest());
api.MapPost("/easycheck/feedback", async (HttpRequest request) =>
{
    if (await Body<Feedback>(request) is not { OriginalImageId: not null } feedback) return Results.BadRequest();
    store.StoreFeedback(feedback);
    return Json(new { received = store.FeedbackCount }, 201);
});
api.MapGet("/version-check/compatibility", (string installedVersion, string storeVersion) =>
    store.Compatible(installedVersion, storeVersion) switch
    {
        true => Results.Ok(), false => Results.BadRequest(), null => Results.UnprocessableEntity()
    });

// ---- MQTT broker, TLS 1.2 on loopback with the certificate made above.
var mqtt = new MqttServerFactory().CreateMqttServer(new MqttServerOptionsBuilder()
    .WithoutDefaultEndpoint()
    .WithEncryptedEndpoint().WithEncryptedEndpointPort(mqttPort)
    .WithEncryptedEndpointBoundIPAddress(IPAddress.Loopback).WithEncryptedEndpointBoundIPV6Address(IPAddress.IPv6Loopback)
    .WithEncryptionCertificate(leaf).WithEncryptionSslProtocol(SslProtocols.Tls12)
    .Build());
await mqtt.StartAsync();

Console.WriteLine($"""
    Backend stand-in on loopback:
      API: http://localhost:{apiPort}/ (paths /toolbox/api/...)
      sign-in: http://localhost:{signInPort}/cas/oauth2.0/accessToken and /cas/oauth2.0/profile
      licence gateway: http://localhost:{licencePort}/
      MQTT (TLS): localhost:{mqttPort}
      test user: {userName} / {password}; API user: {apiUser} / {apiPassword}
      CA certificate: {Path.GetFullPath(caFile)} (made at each start). To trust it (Debian, as root):
        cp {Path.GetFullPath(caFile)} /usr/local/share/ca-certificates/spreadertoolbox-backend-ca.crt && update-ca-certificates
    """);
await app.RunAsync();
await mqtt.StopAsync();

/// <summary>A CA made at start, the localhost certificate it signs (with a CRL this server serves), and that CRL.</summary>
static class Certificates
{
    public static (X509Certificate2 Ca, X509Certificate2 Leaf, byte[] Crl) Make(string caName, string crlUrl)
    {
        var now = DateTimeOffset.UtcNow;
        var caRequest = new CertificateRequest("CN=" + caName, RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        caRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, true, 0, true));
        caRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
        caRequest.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(caRequest.PublicKey, false));
        var ca = caRequest.CreateSelfSigned(now.AddMinutes(-5), now.AddYears(1));

        using var leafKey = RSA.Create(2048);
        var leafRequest = new CertificateRequest("CN=localhost", leafKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName("localhost");
        names.AddIpAddress(IPAddress.Loopback);
        names.AddIpAddress(IPAddress.IPv6Loopback);
        leafRequest.CertificateExtensions.Add(names.Build());
        leafRequest.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
        leafRequest.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
        leafRequest.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
        leafRequest.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(ca, true, false));
        leafRequest.CertificateExtensions.Add(CertificateRevocationListBuilder.BuildCrlDistributionPointExtension(new[] { crlUrl }));
        var serial = RandomNumberGenerator.GetBytes(16);
        serial[0] &= 0x7f;
        using var issued = leafRequest.Create(ca, now.AddMinutes(-5), now.AddDays(90), serial);
        using var withKey = issued.CopyWithPrivateKey(leafKey);
        var leaf = X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pfx), null);

        var crl = new CertificateRevocationListBuilder().Build(ca, BigInteger.One, now.AddDays(90), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1, now.AddMinutes(-5));
        return (ca, leaf, crl);
    }
}
