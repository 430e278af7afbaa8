/*
 * Builds the on-disk layout the launcher uses: a base folder holding the versions, downloads and
 * current-version.txt.
 */
namespace CondominiosNET.Tools.Launcher.Core;

public sealed class EnvironmentPaths : IEnvironmentPaths
{
    public string ResolveBasePath(LauncherConfig config)
    {
        var basePath = config.BasePath;
        // An empty or whitespace BasePath falls back to the CondominiosNET.Tools folder under the
        // user's local application data.
        if (string.IsNullOrWhiteSpace(basePath))
        {
            basePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "CondominiosNET.Tools");
        }

        // Replaces the %LOCALAPPDATA% token, in any case, so "%LOCALAPPDATA%/CondominiosNET.Tools"
        // becomes a path under the real local application data folder.
        basePath = basePath.Replace(
            "%LOCALAPPDATA%",
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            StringComparison.OrdinalIgnoreCase);

        return basePath;
    }

    public string GetVersionsRootPath(string basePath) => Path.Combine(basePath, "versions");

    public string GetCurrentVersionFilePath(string basePath) => Path.Combine(basePath, "current-version.txt");

    /// <summary>
    /// Version "1.2.0" maps to versions/v1.2.0, the same layout that HostProcessLauncher and
    /// ZipPackageInstaller build themselves.
    /// </summary>
    public string GetVersionFolderPath(string basePath, string version) => Path.Combine(GetVersionsRootPath(basePath), $"v{version}");

    public string GetDownloadsFolderPath(string basePath) => Path.Combine(basePath, "downloads");
}
