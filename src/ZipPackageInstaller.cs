/*
 * Extracts a zip package into versions/v{version} under the base path and records that version as
 * current.
 */
using System.IO.Compression;

namespace CondominiosNET.Tools.Launcher.Core;

public sealed class ZipPackageInstaller : IPackageInstaller
{
    public async Task InstallAsync(string packageFilePath, string basePath, string version, CancellationToken cancellationToken = default)
    {
        if (!File.Exists(packageFilePath))
        {
            throw new FileNotFoundException("Package file not found", packageFilePath);
        }

        var versionsRoot = Path.Combine(basePath, "versions");
        Directory.CreateDirectory(versionsRoot);

        var versionsRootFull = Path.GetFullPath(versionsRoot).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        // The resolved target must sit directly inside the versions root. A version containing a
        // path separator fails this check and throws.
        var targetFolder = Path.GetFullPath(Path.Combine(versionsRoot, $"v{version}"));
        if (!string.Equals(Path.GetDirectoryName(targetFolder), versionsRootFull, StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidOperationException($"Invalid version identifier: {version}");
        }

        // Removing an earlier install keeps stale files out, and prevents ExtractToDirectory from
        // throwing on files that already exist.
        if (Directory.Exists(targetFolder))
        {
            Directory.Delete(targetFolder, recursive: true);
        }

        Directory.CreateDirectory(targetFolder);

        // The token only stops extraction that has not started yet. Once running,
        // ExtractToDirectory completes.
        await Task.Run(() =>
        {
            ZipFile.ExtractToDirectory(packageFilePath, targetFolder);
        }, cancellationToken).ConfigureAwait(false);

        Directory.CreateDirectory(basePath);
        // Writes the same current-version.txt file that FileCurrentVersionStore reads.
        File.WriteAllText(Path.Combine(basePath, "current-version.txt"), version);
    }
}
