/*
 * Resolves the base folder and the fixed subpaths derived from it.
 */
namespace CondominiosNET.Tools.Launcher.Core;

public interface IEnvironmentPaths
{
    string ResolveBasePath(LauncherConfig config);
    string GetVersionsRootPath(string basePath);
    string GetCurrentVersionFilePath(string basePath);
    string GetVersionFolderPath(string basePath, string version);
    string GetDownloadsFolderPath(string basePath);
}
