/*
 * Downloads a package over HTTP into a downloads folder. Returns the saved file path, or null for
 * a blank URL or a non-success response.
 */
using System.Net.Http;

namespace CondominiosNET.Tools.Launcher.Core;

public sealed class HttpPackageDownloader : IPackageDownloader
{
    private readonly HttpClient _httpClient;

    public HttpPackageDownloader(HttpClient? httpClient = null)
    {
        // A client created here is kept and reused for every call made through this instance.
        _httpClient = httpClient ?? new HttpClient();
    }

    public async Task<string?> DownloadAsync(string url, string downloadsFolder, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(url))
        {
            return null;
        }

        Directory.CreateDirectory(downloadsFolder);
        var fileName = Path.GetFileName(new Uri(url).LocalPath);
        var destinationPath = Path.Combine(downloadsFolder, fileName);

        using var response = await _httpClient.GetAsync(url, cancellationToken).ConfigureAwait(false);
        if (!response.IsSuccessStatusCode)
        {
            return null;
        }

        await using var stream = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
        // File.Create overwrites an earlier download that has the same name.
        await using var fileStream = File.Create(destinationPath);
        await stream.CopyToAsync(fileStream, cancellationToken).ConfigureAwait(false);

        return destinationPath;
    }
}
