/*
 * Fetches a package into a folder, returning its path or null.
 */
namespace CondominiosNET.Tools.Launcher.Core;

public interface IPackageDownloader
{
    Task<string?> DownloadAsync(string url, string downloadsFolder, CancellationToken cancellationToken = default);
}
