/*
 * Retrieves an update manifest from a URL, or null when unavailable.
 */
namespace CondominiosNET.Tools.Launcher.Core;

public interface IUpdateManifestFetcher
{
    Task<UpdateManifest?> FetchAsync(string updatesUrl, CancellationToken cancellationToken = default);
}
