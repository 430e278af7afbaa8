/*
 * Starts an installed version's host and reports whether it started.
 */
namespace CondominiosNET.Tools.Launcher.Core;

public interface IHostProcessLauncher
{
    Task<bool> LaunchAsync(string basePath, string version, string startArgs, CancellationToken cancellationToken = default);
}
