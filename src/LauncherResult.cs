/*
 * Immutable outcome of LauncherService.RunAsync, built through the Ok and Fail factories.
 */
namespace CondominiosNET.Tools.Launcher.Core;

public sealed class LauncherResult
{
    public bool Success { get; init; }
    public string? ErrorMessage { get; init; }
    public string? LaunchedVersion { get; init; }
    public bool UpdateApplied { get; init; }

    /// <summary>
    /// Success always carries the launched version, and reports whether an update was installed
    /// during this run.
    /// </summary>
    public static LauncherResult Ok(string launchedVersion, bool updateApplied) =>
        new()
        {
            Success = true,
            LaunchedVersion = launchedVersion,
            UpdateApplied = updateApplied
        };

    /// <summary>
    /// A failure carries only a message. LaunchedVersion stays null and UpdateApplied stays false.
    /// </summary>
    public static LauncherResult Fail(string errorMessage) =>
        new()
        {
            Success = false,
            ErrorMessage = errorMessage,
            UpdateApplied = false
        };
}
