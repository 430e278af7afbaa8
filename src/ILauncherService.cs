/*
 * Runs one full check, update and launch cycle, returning its outcome.
 */
namespace CondominiosNET.Tools.Launcher.Core;

public interface ILauncherService
{
    Task<LauncherResult> RunAsync(CancellationToken cancellationToken = default);
}
