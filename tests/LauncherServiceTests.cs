/*
 * End-to-end tests that run the real launcher wiring against a temporary base folder and a local
 * HTTP server that answers from an in-memory path map. Each test publishes or withholds a manifest
 * and package, runs the launcher, then checks the recorded version, the version folders and the
 * arguments the started host wrote to disk.
 */
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using CondominiosNET.Tools.Launcher.Core;

namespace CondominiosNET.Tools.Launcher.Tests;

public sealed class LauncherServiceTests : IDisposable
{
    private readonly string _basePath = Directory.CreateTempSubdirectory().FullName;
    private readonly Dictionary<string, byte[]> _served = new();
    private readonly HttpListener _listener = new();
    private readonly string _baseUrl;

    public LauncherServiceTests()
    {
        // Binding to port 0 lets the operating system pick a free loopback port, and the probe is
        // stopped so the HTTP listener can claim that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        _baseUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        _listener.Prefixes.Add(_baseUrl);
        _listener.Start();
        // The serving loop runs unawaited in the background for the life of the test instance.
        _ = ServeAsync();
    }

    public void Dispose()
    {
        _listener.Close();
        Directory.Delete(_basePath, recursive: true);
    }

    [Fact]
    public async Task RunAsync_InstallsOfferedVersionAndStartsHost()
    {
        Publish("2.0.0", sha256: null);

        var result = await CreateLauncher(checkUpdatesOnStart: true).RunAsync();

        Assert.True(result.Success);
        Assert.Equal(("2.0.0", true), (result.LaunchedVersion, result.UpdateApplied));
        Assert.Equal("2.0.0", File.ReadAllText(Path.Combine(_basePath, "current-version.txt")));
        // The launcher passes the resolved base path and the chosen version ahead of the
        // configured start arguments.
        Assert.Equal($"--basePath={_basePath} --appVersion=2.0.0 --mode=test", await ReadHostArgumentsAsync("2.0.0"));
    }

    [Theory]
    [InlineData("00", true)]
    [InlineData(null, true)]
    [InlineData(null, false)]
    public async Task RunAsync_StartsInstalledVersion_WhenChecksumIsWrongOrManifestIsMissingOrServerIsDown(string? sha256, bool serverUp)
    {
        // Version 1.0.0 is installed directly. A non-null checksum publishes 2.0.0 with a wrong
        // hash, while null publishes nothing, so the manifest request gets 404. Either way, the
        // launcher must fall back to 1.0.0.
        await new ZipPackageInstaller().InstallAsync(MakePackage(), _basePath, "1.0.0");
        if (sha256 != null)
        {
            Publish("2.0.0", sha256);
        }

        if (!serverUp)
        {
            // With the listener stopped, the manifest request has no server to reach.
            _listener.Stop();
        }

        var result = await CreateLauncher(checkUpdatesOnStart: true).RunAsync();

        Assert.Equal(("1.0.0", false), (result.LaunchedVersion, result.UpdateApplied));
        Assert.False(Directory.Exists(Path.Combine(_basePath, "versions", "v2.0.0")));
        Assert.Contains("--appVersion=1.0.0", await ReadHostArgumentsAsync("1.0.0"));
    }

    [Theory]
    [InlineData(false, "No application version available to launch.")]
    [InlineData(true, "Unable to start the host executable.")]
    public async Task RunAsync_Fails_WhenNothingCanBeLaunched(bool versionRecorded, string expectedError)
    {
        if (versionRecorded)
        {
            new FileCurrentVersionStore().SetCurrentVersion(_basePath, "1.0.0");
        }

        // With update checks off, only local state matters: either no recorded version, or a
        // recorded version whose folder holds no host executable.
        var result = await CreateLauncher(checkUpdatesOnStart: false).RunAsync();

        Assert.False(result.Success);
        Assert.Equal(expectedError, result.ErrorMessage);
    }

    private LauncherService CreateLauncher(bool checkUpdatesOnStart) => Program.CreateLauncher(
        new LauncherConfig
        {
            BasePath = _basePath,
            UpdatesUrl = _baseUrl + "updates.json",
            CheckUpdatesOnStart = checkUpdatesOnStart,
            StartArgs = "--mode=test"
        },
        new ConsoleLogger());

    private void Publish(string version, string? sha256)
    {
        var package = File.ReadAllBytes(MakePackage());
        _served["/package.zip"] = package;
        // A null checksum here becomes the real SHA-256 hex of the served package, so the manifest
        // matches the download.
        _served["/updates.json"] = Encoding.UTF8.GetBytes($$"""
            {"latestVersion":"{{version}}","downloadUrl":"{{_baseUrl}}package.zip","sha256":"{{sha256 ?? Convert.ToHexString(SHA256.HashData(package))}}"}
            """);
    }

    private string MakePackage()
    {
        var path = Path.Combine(_basePath, "made.zip");
        // Opening in create mode fails if the file already exists, so the previous package at this
        // shared path is removed first.
        File.Delete(path);
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        var entry = zip.CreateEntry("CondominiosNET.Tools.Host.exe");
        entry.ExternalAttributes = 0x1ED << 16;
        using (var writer = new StreamWriter(entry.Open()))
        {
            // The entry holds a shell script that writes its arguments to args.txt, which the test
            // expects to find in the version folder.
            writer.Write("#!/bin/sh\necho \"$@\" > args.txt\n");
        }

        return path;
    }

    private async Task<string> ReadHostArgumentsAsync(string version)
    {
        var argsFile = Path.Combine(_basePath, "versions", $"v{version}", "args.txt");
        // Polls up to 100 times at 50 ms each, about five seconds, until the file exists and ends
        // with a newline, because the host runs on its own and may still be writing.
        for (var i = 0; i < 100 && !(File.Exists(argsFile) && File.ReadAllText(argsFile).EndsWith('\n')); i++)
        {
            await Task.Delay(50);
        }

        return File.ReadAllText(argsFile).Trim();
    }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            var context = await _listener.GetContextAsync();
            // Unknown paths answer 404, so a test that publishes nothing gets a missing manifest.
            if (_served.TryGetValue(context.Request.Url!.AbsolutePath, out var body))
            {
                await context.Response.OutputStream.WriteAsync(body);
            }
            else
            {
                context.Response.StatusCode = 404;
            }

            context.Response.Close();
        }
    }
}
