namespace Renrelia.Hostpanel.Plugins.CloudflareRegistrar.Infrastructure.Wire;

using System.Text.Json.Serialization;

// A Cloudflare zone by its id and its name.
internal sealed record CloudflareZoneWire
    {
    public CloudflareZoneWire(string Id, string Name)
        {
        this.Id = Id;
        this.Name = Name;
        }

    /// <summary>
    /// The attribute names are the API's member names, so renaming these properties leaves the JSON
    /// unchanged.
    /// </summary>
    [JsonPropertyName("id")]
    public string Id { get; init; }

    [JsonPropertyName("name")]
    public string Name { get; init; }
    }
