/*
 * Entry point that loads the launcher configuration, wires a launcher from file, HTTP, zip and
 * process components, runs it once and turns the outcome into an exit code. It returns 1 when
 * loading the configuration throws or the run reports failure, and 0 after logging the launched
 * version.
 */
using CondominiosNET.Tools.Launcher.Core;

namespace CondominiosNET.Tools.Launcher;

public static class Program
{
    public static async Task<int> Main()
    {
        var logger = new ConsoleLogger();
        LauncherConfig config;
        try
        {
            config = new JsonLauncherConfigProvider().LoadConfig();
        }
        catch (Exception ex)
        {
            logger.Error(ex.Message, ex);
            return 1;
        }

        var result = await CreateLauncher(config, logger).RunAsync();
        if (!result.Success)
        {
            logger.Error(result.ErrorMessage!);
            return 1;
        }

        logger.Info($"Launched version {result.LaunchedVersion} (update applied: {result.UpdateApplied}).");
        return 0;
    }

    /// <summary>
    /// Public so the tests build exactly this wiring with their own configuration and logger.
    /// </summary>
    public static LauncherService CreateLauncher(LauncherConfig config, ILogger logger) =>
        new(
            new EnvironmentPaths(),
            new FileCurrentVersionStore(),
            new HttpUpdateManifestFetcher(),
            new HttpPackageDownloader(),
            new ZipPackageInstaller(),
            new SimpleUpdateDecider(),
            new HostProcessLauncher(),
            logger,
            config);
}
