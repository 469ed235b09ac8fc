// Stand-in for Cloudflare's registrar and DNS API (https://api.cloudflare.com/client/v4/), which
// these machines cannot reach. It answers in process the requests the plug-in sends, each answer
// computed from an in-memory account loaded from a seed file (seed.json beside it).
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Web;

namespace CloudflareApi;

/// <summary>
/// The account, its registrar (live and sandbox apart) and its DNS zones, behind the API's paths.
/// Every refusal carries an error code: 1001 an unknown token, 1002 another account, 1003 nothing
/// there, 1004 a request it cannot read, 1006 a name that cannot be registered, 1008 a name that
/// cannot be transferred.
/// </summary>
public sealed class CloudflareApiHandler : HttpMessageHandler
{
    private const string BasePath = "/client/v4/";
    private const string LiveSegment = "registrar";
    private const string SandboxSegment = "registrar-sandbox";

    private readonly Lock _gate = new();
    private readonly string _accountId;
    private readonly string _token;
    private readonly JsonObject _extensions;
    private readonly JsonObject _premium;
    private readonly JsonObject _elsewhere;
    private readonly Dictionary<string, Ledger> _ledgers;
    private readonly List<JsonObject> _zones;

    public CloudflareApiHandler(string seedPath)
    {
        var seed = JsonNode.Parse(File.ReadAllText(seedPath))!.AsObject();
        _accountId = (string)seed["account_id"]!;
        _token = (string)seed["api_token"]!;
        _extensions = seed["extensions"]!.AsObject();
        _premium = seed["premium"]!.AsObject();
        _elsewhere = seed["elsewhere"]!.AsObject();
        _ledgers = new()
        {
            [LiveSegment] = new Ledger(seed["registrations"]!.AsArray()),
            [SandboxSegment] = new Ledger(seed["sandbox_registrations"]!.AsArray()),
        };
        _zones = [.. seed["zones"]!.AsArray().Select(zone => zone!.AsObject())];
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        var body = request.Content is null ? null : JsonNode.Parse(await request.Content.ReadAsStringAsync(ct))?.AsObject();
        (HttpStatusCode Status, JsonObject Json) answer;
        lock (_gate)
        {
            answer = Answer(request, body);
        }
        return new HttpResponseMessage(answer.Status)
        {
            Content = new StringContent(answer.Json.ToJsonString(), Encoding.UTF8, "application/json"),
            RequestMessage = request,
        };
    }

    private (HttpStatusCode, JsonObject) Answer(HttpRequestMessage request, JsonObject? body)
    {
        var uri = request.RequestUri!;
        if (request.Headers.Authorization is not { Scheme: "Bearer" } bearer || bearer.Parameter != _token)
            return Fail(HttpStatusCode.Unauthorized, 1001, "The API token is not valid.");
        if (!uri.AbsolutePath.StartsWith(BasePath, StringComparison.Ordinal))
            return NotThere();
        var query = HttpUtility.ParseQueryString(uri.Query);
        var path = uri.AbsolutePath[BasePath.Length..].Split('/');
        var method = request.Method.Method;
        try
        {
            if (path is ["accounts", var account, var segment, .. var rest] && _ledgers.TryGetValue(segment, out var ledger))
                return account != _accountId ? OtherAccount() : Registrar(ledger, segment == LiveSegment, method, rest, query, body);
            if (path is ["zones"] && method == "GET")
                return query["account.id"] != _accountId ? OtherAccount() : Page(
                    [.. _zones.Where(zone => Is(zone["name"], query["name"])).Select(zone => new JsonObject { ["id"] = zone["id"]!.DeepClone(), ["name"] = zone["name"]!.DeepClone() })],
                    1, 50);
            if (path is ["zones", var zoneId, .. var zonePath] && _zones.FirstOrDefault(zone => (string?)zone["id"] == zoneId) is { } found)
                return Zone(found, method, zonePath, query, body);
        }
        catch (Exception exception) when (exception is InvalidOperationException or FormatException or NullReferenceException)
        {
            return Fail(HttpStatusCode.BadRequest, 1004, "The request cannot be read.");
        }
        return NotThere();
    }

    private (HttpStatusCode, JsonObject) Registrar(
        Ledger ledger, bool live, string method, string[] path, System.Collections.Specialized.NameValueCollection query, JsonObject? body)
    {
        switch (method, path)
        {
            case ("POST", ["domain-check"]):
                return Ok(new JsonObject { ["domains"] = new JsonArray([.. body!["domains"]!.AsArray().Select(name => Check(ledger, Lower(name)))]) });
            case ("GET", ["domain-search"]):
                var label = new string([.. (query["q"] ?? "").ToLowerInvariant().TakeWhile(c => c != '.').Where(c => char.IsAsciiLetterOrDigit(c) || c == '-')]);
                var names = label.Length == 0 ? [] : _extensions.Select(extension => $"{label}.{extension.Key}");
                return Ok(new JsonObject { ["domains"] = new JsonArray([.. names.Take(int.Parse(query["limit"] ?? "20")).Select(name => Check(ledger, name))]) });
            case ("GET", ["extensions", var extension]):
                return _extensions[extension] is { } sold ? Ok(sold.DeepClone()) : NotThere();
            case ("POST", ["domain-transfer-check"]):
                var checks = new JsonObject();
                foreach (var asked in body!["domains"]!.AsArray())
                {
                    var name = Lower(asked!["domain_name"]);
                    var reasons = TransferReasons(ledger, name, (string?)asked["auth_code"]);
                    checks[name] = new JsonObject
                    {
                        ["name"] = name,
                        ["transferable"] = reasons.Count == 0,
                        ["reasons"] = new JsonArray([.. reasons.Select(reason => new JsonObject { ["code"] = reason })]),
                    };
                }
                return Ok(new JsonObject { ["domains"] = checks });
            case ("GET", ["registrations"]):
                var offset = int.Parse(query["cursor"] ?? "0");
                var size = int.Parse(query["per_page"] ?? "20");
                var held = ledger.Registrations.Values.ToList();
                var info = new JsonObject { ["per_page"] = size };
                if (offset + size < held.Count) info["cursor"] = (offset + size).ToString();
                return Ok(new JsonArray([.. held.Skip(offset).Take(size).Select(registration => registration.DeepClone())]), info: info);
            case ("POST", ["registrations"]):
                var wanted = Lower(body!["domain_name"]);
                if ((bool?)Check(ledger, wanted)["registrable"] != true)
                    return Fail(HttpStatusCode.BadRequest, 1006, "The name cannot be registered.");
                var registration = Registration(
                    wanted, "active", DateTimeOffset.UtcNow.AddYears((int)body["years"]!), (bool)body["auto_renew"]!, (string)body["privacy_mode"]!);
                if (live)
                    _zones.Add(new JsonObject { ["id"] = NewId(), ["name"] = wanted, ["dnssec"] = Disabled(), ["records"] = new JsonArray() });
                return Ok(ledger.Record(wanted, "registration", registration, "succeeded"), HttpStatusCode.Created);
            case ("GET", ["registrations", var name]):
                return ledger.Registrations.TryGetValue(Lower(name), out var one) ? Ok(one.DeepClone()) : NotThere();
            case ("PATCH", ["registrations", var name]) when ledger.Registrations.TryGetValue(Lower(name), out var changed):
                changed["auto_renew"] = (bool)body!["auto_renew"]!;
                return Ok(ledger.Record(Lower(name), "update", changed, "succeeded"));
            case ("POST", ["registrations", var name, "transfer-in"]):
                var incoming = Lower(name);
                if (TransferReasons(ledger, incoming, (string?)body!["auth_code"]).Count > 0)
                    return Fail(HttpStatusCode.BadRequest, 1008, "The name cannot be transferred.");
                var pending = Registration(incoming, "transfer_pending", null, true, (string)body["privacy_mode"]!);
                return Ok(ledger.Record(incoming, "transfer", pending, "pending"), HttpStatusCode.Accepted);
            case ("GET", ["registrations", var name, var status]) when status is "registration-status" or "transfer-in-status" or "update-status":
                var kind = status.Replace("-in", "").Replace("-status", "");
                return ledger.Workflows.TryGetValue((Lower(name), kind), out var workflow) ? Ok(workflow.DeepClone()) : NotThere();
            default:
                return NotThere();
        }

        JsonObject Registration(string name, string status, DateTimeOffset? expiresAt, bool autoRenew, string privacy)
        {
            var registration = new JsonObject
            {
                ["domain_name"] = name,
                ["status"] = status,
                ["expires_at"] = expiresAt,
                ["auto_renew"] = autoRenew,
                ["privacy_mode"] = privacy,
                ["locked"] = true,
            };
            ledger.Registrations[name] = registration;
            return registration;
        }
    }

    private (HttpStatusCode, JsonObject) Zone(
        JsonObject zone, string method, string[] path, System.Collections.Specialized.NameValueCollection query, JsonObject? body)
    {
        var records = zone["records"]!.AsArray();
        switch (method, path)
        {
            case ("GET", ["dns_records"]):
                var matched = records.Select(record => record!.AsObject())
                    .Where(record => (query["type"] is not { } type || (string?)record["type"] == type) && (query["name"] is null || Is(record["name"], query["name"])))
                    .ToList();
                var size = int.Parse(query["per_page"] ?? "100");
                var page = int.Parse(query["page"] ?? "1");
                return Page([.. matched.Skip((page - 1) * size).Take(size).Select(record => record.DeepClone().AsObject())], page, size, matched.Count);
            case ("POST", ["dns_records"]):
                var added = body!.DeepClone().AsObject();
                added["id"] = NewId();
                records.Add(added);
                return Ok(added.DeepClone());
            case (_, ["dns_records", var id]) when records.FirstOrDefault(record => (string?)record!["id"] == id) is JsonObject record:
                if (method == "DELETE")
                {
                    records.Remove(record);
                    return Ok(new JsonObject { ["id"] = id });
                }
                if (method != "PATCH") return NotThere();
                foreach (var (key, value) in body!)
                    if (key != "id") record[key] = value?.DeepClone();
                return Ok(record.DeepClone());
            case ("GET", ["dnssec"]):
                return Ok(zone["dnssec"]!.DeepClone());
            case ("PATCH", ["dnssec"]) when (string?)body!["status"] == "disabled":
                zone["dnssec"] = Disabled();
                return Ok(zone["dnssec"]!.DeepClone());
            default:
                return NotThere();
        }
    }

    /// <summary>The availability entry of one name, as the domain check and the search give it.</summary>
    private JsonObject Check(Ledger ledger, string name)
    {
        var entry = new JsonObject { ["name"] = name };
        if (ledger.Registrations.ContainsKey(name) || _elsewhere.ContainsKey(name))
            (entry["registrable"], entry["reason"]) = (false, "domain_unavailable");
        else if (!_extensions.ContainsKey(ExtensionOf(name)))
            (entry["registrable"], entry["reason"]) = (false, "extension_not_supported");
        else if (_premium[name] is { } pricing)
            (entry["registrable"], entry["tier"], entry["pricing"]) = (true, "premium", pricing.DeepClone());
        else
            (entry["registrable"], entry["tier"]) = (true, "standard");
        return entry;
    }

    /// <summary>Every reason that holds against moving the name here; none means it can move.</summary>
    private List<string> TransferReasons(Ledger ledger, string name, string? encodedCode)
    {
        var reasons = new List<string>();
        if (ledger.Registrations.ContainsKey(name))
            reasons.Add("domain_on_cloudflare");
        else if (_elsewhere[name] is not JsonObject away)
            reasons.Add("domain_not_exists");
        else
        {
            if ((bool?)away["locked"] == true) reasons.Add("domain_locked");
            if (!Decodes(encodedCode, out var code) || code != (string?)away["auth_code"]) reasons.Add("invalid_auth_code");
        }
        if (!_extensions.ContainsKey(ExtensionOf(name)))
            reasons.Add("extension_not_supported");
        return reasons;
    }

    /// <summary>The auth code travels base64 encoded; a missing one stays missing.</summary>
    private static bool Decodes(string? encoded, out string? code)
    {
        code = null;
        if (encoded is null) return true;
        try
        {
            code = Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
            return true;
        }
        catch (FormatException)
        {
            return false;
        }
    }

    private static string ExtensionOf(string name) => name[(name.IndexOf('.') + 1)..];

    private static string Lower(JsonNode? name) => ((string)name!).ToLowerInvariant();

    private static string Lower(string name) => name.ToLowerInvariant();

    private static bool Is(JsonNode? name, string? wanted) => string.Equals((string?)name, wanted, StringComparison.OrdinalIgnoreCase);

    private static string NewId() => Guid.NewGuid().ToString("N");

    private static JsonObject Disabled() => new() { ["status"] = "disabled" };

    private static (HttpStatusCode, JsonObject) Ok(JsonNode result, HttpStatusCode status = HttpStatusCode.OK, JsonObject? info = null)
    {
        var envelope = new JsonObject { ["success"] = true, ["errors"] = new JsonArray(), ["result"] = result };
        if (info is not null) envelope["result_info"] = info;
        return (status, envelope);
    }

    private static (HttpStatusCode, JsonObject) Page(JsonObject[] items, int page, int size, int? total = null)
    {
        var count = total ?? items.Length;
        return Ok(new JsonArray(items), info: new JsonObject
        {
            ["page"] = page,
            ["per_page"] = size,
            ["total_count"] = count,
            ["total_pages"] = (count + size - 1) / size,
        });
    }

    private static (HttpStatusCode, JsonObject) Fail(HttpStatusCode status, int code, string message) => (status, new JsonObject
    {
        ["success"] = false,
        ["errors"] = new JsonArray(new JsonObject { ["code"] = code, ["message"] = message }),
        ["result"] = null,
    });

    private static (HttpStatusCode, JsonObject) NotThere() => Fail(HttpStatusCode.NotFound, 1003, "Nothing is there.");

    private static (HttpStatusCode, JsonObject) OtherAccount() => Fail(HttpStatusCode.Forbidden, 1002, "The token cannot act on this account.");

    /// <summary>The registrations of one registrar segment, and the last workflow of each kind per name.</summary>
    private sealed class Ledger(JsonArray seeded)
    {
        public Dictionary<string, JsonObject> Registrations { get; } = seeded
            .Select(registration => registration!.AsObject())
            .ToDictionary(registration => Lower(registration["domain_name"]));

        public Dictionary<(string Name, string Kind), JsonObject> Workflows { get; } = [];

        /// <summary>Keeps a workflow of the kind, carrying the registration as it stands, and answers it.</summary>
        public JsonObject Record(string name, string kind, JsonObject registration, string state)
        {
            var workflow = new JsonObject
            {
                ["state"] = state,
                ["completed"] = state is "succeeded" or "failed",
                ["context"] = new JsonObject { ["registration"] = registration.DeepClone() },
            };
            Workflows[(name, kind)] = workflow;
            return workflow.DeepClone().AsObject();
        }
    }
}
