/*
 * Unit tests for the individual launcher rules: the update decision and mandatory flag, reading
 * the JSON config file, resolving the base path, and the zip installer's path containment,
 * missing-package error and reinstall behavior. Tests that touch disk work in a temporary folder
 * that is deleted on dispose.
 */
using System.IO.Compression;
using CondominiosNET.Tools.Launcher.Core;

namespace CondominiosNET.Tools.Launcher.Tests;

public sealed class RulesTests : IDisposable
{
    private readonly string _basePath = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(_basePath, recursive: true);

    /// <summary>
    /// The cases pin that version segments compare numerically (1.9.0 is older than 1.10.0), that
    /// text compares without regard to case, that an empty latest version asks for no update and
    /// that a missing local version asks for one.
    /// </summary>
    [Theory]
    [InlineData("1.9.0", "1.10.0", true)]
    [InlineData("1.10.0", "1.9.0", false)]
    [InlineData("2.0.0", "2.0.0", false)]
    [InlineData("alpha", "BETA", true)]
    [InlineData("beta", "ALPHA", false)]
    [InlineData("1.0.0", "", false)]
    [InlineData(null, "1.0.0", true)]
    public void IsUpdateRequired_ComparesVersions(string? local, string latest, bool expected) =>
        Assert.Equal(expected, new SimpleUpdateDecider().IsUpdateRequired(local, new UpdateManifest { LatestVersion = latest }));

    /// <summary>
    /// Only an explicit true is mandatory; an absent flag counts as false.
    /// </summary>
    [Theory]
    [InlineData(true, true)]
    [InlineData(false, false)]
    [InlineData(null, false)]
    public void IsUpdateMandatory_OnlyForTrue(bool? mandatory, bool expected) =>
        Assert.Equal(expected, new SimpleUpdateDecider().IsUpdateMandatory(new UpdateManifest { Mandatory = mandatory }));

    [Fact]
    public void LoadConfig_ReadsCamelCaseFile_DefaultsWhenMissing_RefusesNull()
    {
        var file = Path.Combine(_basePath, "launcher.config.json");
        // The file uses camelCase property names, which the provider must map onto the config
        // properties.
        File.WriteAllText(file, """{"basePath":"/data/tools","updatesUrl":"http://127.0.0.1:8080/updates.json","checkUpdatesOnStart":false,"startArgs":"--x"}""");

        var config = new JsonLauncherConfigProvider(file).LoadConfig();
        Assert.Equal(("/data/tools", "http://127.0.0.1:8080/updates.json", false, "--x"), (config.BasePath, config.UpdatesUrl, config.CheckUpdatesOnStart, config.StartArgs));

        var defaults = new JsonLauncherConfigProvider(Path.Combine(_basePath, "missing.json")).LoadConfig();
        // A missing file yields the defaults, with the environment placeholder left unexpanded. A
        // file holding the JSON literal null throws rather than producing a null config.
        Assert.Equal(("%LOCALAPPDATA%/CondominiosNET.Tools", true), (defaults.BasePath, defaults.CheckUpdatesOnStart));

        File.WriteAllText(file, "null");
        Assert.Throws<InvalidOperationException>(() => new JsonLauncherConfigProvider(file).LoadConfig());
    }

    /// <summary>
    /// The placeholder matches regardless of case, and an empty base path falls back to the default
    /// folder name under local app data.
    /// </summary>
    [Theory]
    [InlineData("%LocalAppData%/tools", "tools")]
    [InlineData("", "CondominiosNET.Tools")]
    public void ResolveBasePath_UsesLocalAppData(string basePath, string expectedUnderLocalAppData) =>
        Assert.Equal(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), expectedUnderLocalAppData),
            new EnvironmentPaths().ResolveBasePath(new LauncherConfig { BasePath = basePath }));

    [Fact]
    public async Task InstallAsync_RefusesVersionOutsideVersionsFolder()
    {
        var package = MakePackage("a.txt");

        // A version with parent-directory segments must be refused before anything lands outside
        // the versions folder.
        await Assert.ThrowsAsync<InvalidOperationException>(() => new ZipPackageInstaller().InstallAsync(package, _basePath, "../../../x"));

        Assert.False(Directory.Exists(Path.Combine(_basePath, "x")));
        // The versions folder exists but stays empty, so no partial install is left behind.
        Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(_basePath, "versions")));
    }

    [Fact]
    public async Task InstallAsync_ThrowsForMissingPackage() =>
        await Assert.ThrowsAsync<FileNotFoundException>(() => new ZipPackageInstaller().InstallAsync(Path.Combine(_basePath, "none.zip"), _basePath, "1.0.0"));

    [Fact]
    public async Task InstallAsync_SameVersionAgain_ReplacesOldFiles()
    {
        var installer = new ZipPackageInstaller();
        await installer.InstallAsync(MakePackage("old.txt"), _basePath, "1.0.0");
        await installer.InstallAsync(MakePackage("new.txt"), _basePath, "1.0.0");

        // Reinstalling a version leaves only the second package's files instead of merging them
        // into the old folder.
        Assert.Equal(["new.txt"], Directory.GetFiles(Path.Combine(_basePath, "versions", "v1.0.0")).Select(Path.GetFileName));
    }

    private string MakePackage(string entryName)
    {
        var path = Path.Combine(_basePath, $"{entryName}.zip");
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        zip.CreateEntry(entryName);
        return path;
    }
}
