/*
 * Coordinates one launcher run. It resolves the base folder and reads the recorded version. When
 * enabled, it fetches the manifest, downloads the package, verifies its SHA-256 and installs it.
 * It then starts the host for whichever version is current. Update problems only produce warnings
 * and the run falls back to the existing version. Any other exception becomes a failed
 * LauncherResult instead of propagating.
 */
using System.Security.Cryptography;

namespace CondominiosNET.Tools.Launcher.Core;

public sealed class LauncherService : ILauncherService
{
    private readonly IEnvironmentPaths _paths;
    private readonly ICurrentVersionStore _versionStore;
    private readonly IUpdateManifestFetcher _manifestFetcher;
    private readonly IPackageDownloader _downloader;
    private readonly IPackageInstaller _installer;
    private readonly IUpdateDecider _decider;
    private readonly IHostProcessLauncher _hostLauncher;
    private readonly ILogger _logger;
    /// <summary>
    /// The configuration is fixed at construction, and every run uses these same settings.
    /// </summary>
    private readonly LauncherConfig _config;

    public LauncherService(
        IEnvironmentPaths paths,
        ICurrentVersionStore versionStore,
        IUpdateManifestFetcher manifestFetcher,
        IPackageDownloader downloader,
        IPackageInstaller installer,
        IUpdateDecider decider,
        IHostProcessLauncher hostLauncher,
        ILogger logger,
        LauncherConfig config)
    {
        _paths = paths;
        _versionStore = versionStore;
        _manifestFetcher = manifestFetcher;
        _downloader = downloader;
        _installer = installer;
        _decider = decider;
        _hostLauncher = hostLauncher;
        _logger = logger;
        _config = config;
    }

    public async Task<LauncherResult> RunAsync(CancellationToken cancellationToken = default)
    {
        try
        {
            var basePath = _paths.ResolveBasePath(_config);
            // Creating the base folder up front means later reads and writes under it do not
            // depend on a prior install.
            Directory.CreateDirectory(basePath);

            // Null means nothing has been installed yet. An update can supply a version, otherwise
            // the run fails at the blank-version check below.
            var localVersion = _versionStore.GetCurrentVersion(basePath);
            var updateApplied = false;

            if (_config.CheckUpdatesOnStart)
            {
                try
                {
                    _logger.Info("Checking for updates...");
                    var manifest = await _manifestFetcher.FetchAsync(_config.UpdatesUrl, cancellationToken).ConfigureAwait(false);

                    // A null manifest, from a blank URL or a failed request, silently skips the
                    // update.
                    if (manifest != null && _decider.IsUpdateRequired(localVersion, manifest))
                    {
                        _logger.Info($"New version available: {manifest.LatestVersion}");
                        var downloadsPath = _paths.GetDownloadsFolderPath(basePath);
                        var packagePath = await _downloader.DownloadAsync(manifest.DownloadUrl, downloadsPath, cancellationToken).ConfigureAwait(false);

                        // A checksum mismatch installs nothing. A manifest without Sha256 passes,
                        // because MatchesSha256 then returns true.
                        if (!string.IsNullOrWhiteSpace(packagePath) && !MatchesSha256(packagePath, manifest.Sha256))
                        {
                            _logger.Warn("Package checksum does not match the manifest; continuing with existing version if available.");
                        }
                        else if (!string.IsNullOrWhiteSpace(packagePath))
                        {
                            // The order matters. The version is recorded only after extraction
                            // succeeds, and localVersion switches so the new version is the one
                            // launched.
                            await _installer.InstallAsync(packagePath, basePath, manifest.LatestVersion, cancellationToken).ConfigureAwait(false);
                            _versionStore.SetCurrentVersion(basePath, manifest.LatestVersion);
                            localVersion = manifest.LatestVersion;
                            updateApplied = true;
                        }
                        else
                        {
                            _logger.Warn("Package download failed; continuing with existing version if available.");
                        }
                    }
                }
                catch (Exception ex) when (ex is HttpRequestException || (ex is TaskCanceledException && !cancellationToken.IsCancellationRequested))
                {
                    // The filter admits only network errors and timeouts not caused by the
                    // caller's token. Caller cancellation and other exceptions go to the outer
                    // handler and fail the run.
                    _logger.Warn($"Update check failed ({ex.Message}); continuing with existing version if available.");
                }
            }

            if (string.IsNullOrWhiteSpace(localVersion))
            {
                return LauncherResult.Fail("No application version available to launch.");
            }

            // The base path is resolved again from the same config, so it matches the one used
            // above.
            if (!await _hostLauncher.LaunchAsync(_paths.ResolveBasePath(_config), localVersion, _config.StartArgs ?? string.Empty, cancellationToken).ConfigureAwait(false))
            {
                return LauncherResult.Fail("Unable to start the host executable.");
            }

            return LauncherResult.Ok(localVersion, updateApplied);
        }
        catch (Exception ex)
        {
            // The message of the exception becomes the failure text of the result.
            _logger.Error("Unexpected error in launcher.", ex);
            return LauncherResult.Fail(ex.Message);
        }
    }

    /// <summary>
    /// Returns true when no expected hash is given. Otherwise it hashes the whole file and compares
    /// the result with the expected value.
    /// </summary>
    private static bool MatchesSha256(string filePath, string? expected)
    {
        if (string.IsNullOrWhiteSpace(expected))
        {
            return true;
        }

        using var stream = File.OpenRead(filePath);
        // ToHexString yields uppercase hex, and the comparison ignores case and surrounding
        // whitespace in the expected value.
        var actual = Convert.ToHexString(SHA256.HashData(stream));
        return string.Equals(actual, expected.Trim(), StringComparison.OrdinalIgnoreCase);
    }
}
