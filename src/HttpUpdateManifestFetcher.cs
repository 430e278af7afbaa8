/*
 * Fetches the update manifest JSON from a URL and deserializes it. Returns null for a blank URL or
 * a non-success status.
 */
using System.Net.Http;

namespace CondominiosNET.Tools.Launcher.Core;

public sealed class HttpUpdateManifestFetcher : IUpdateManifestFetcher
{
    private readonly HttpClient _httpClient;

    public HttpUpdateManifestFetcher(HttpClient? httpClient = null)
    {
        _httpClient = httpClient ?? new HttpClient();
    }

    public async Task<UpdateManifest?> FetchAsync(string updatesUrl, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(updatesUrl))
        {
            return null;
        }

        using var response = await _httpClient.GetAsync(updatesUrl, cancellationToken).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }

        await using var stream = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        // Names match case-insensitively, so "latestVersion" fills LatestVersion. Malformed JSON
        // throws, and a literal null yields null.
        return await System.Text.Json.JsonSerializer.DeserializeAsync<UpdateManifest>(stream, new System.Text.Json.JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        }, cancellationToken).ConfigureAwait(false);
    }
}
