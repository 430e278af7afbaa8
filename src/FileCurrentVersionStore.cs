/*
 * Keeps the installed version string in current-version.txt under the base path, the same file
 * ZipPackageInstaller writes.
 */
namespace CondominiosNET.Tools.Launcher.Core;

public sealed class FileCurrentVersionStore : ICurrentVersionStore
{
    public string? GetCurrentVersion(string basePath)
    {
        var filePath = Path.Combine(basePath, "current-version.txt");
        if (!File.Exists(filePath))
        {
            return null;
        }

        // Surrounding whitespace and newlines are trimmed, and a blank file counts as no version
        // (null).
        var version = File.ReadAllText(filePath).Trim();
        return string.IsNullOrWhiteSpace(version) ? null : version;
    }

    public void SetCurrentVersion(string basePath, string version)
    {
        Directory.CreateDirectory(basePath);
        var filePath = Path.Combine(basePath, "current-version.txt");
        File.WriteAllText(filePath, version);
    }
}
