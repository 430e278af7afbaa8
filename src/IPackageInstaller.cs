/*
 * Installs a package file as a given version under the base path.
 */
namespace CondominiosNET.Tools.Launcher.Core;

public interface IPackageInstaller
{
    Task InstallAsync(string packageFilePath, string basePath, string version, CancellationToken cancellationToken = default);
}
