/*
 * Shape of the update feed JSON, read case-insensitively by HttpUpdateManifestFetcher.
 * LauncherService uses LatestVersion, DownloadUrl and Sha256. SimpleUpdateDecider compares
 * LatestVersion with the local version and treats only Mandatory == true as mandatory.
 */
namespace CondominiosNET.Tools.Launcher.Core;

public sealed class UpdateManifest
{
    public string ApplicationId { get; set; } = string.Empty;
    public string Channel { get; set; } = string.Empty;
    /// <summary>
    /// An empty value makes SimpleUpdateDecider report that no update is required.
    /// </summary>
    public string LatestVersion { get; set; } = string.Empty;
    public string DownloadUrl { get; set; } = string.Empty;
    public string MinLauncherVersion { get; set; } = string.Empty;
    public int SchemaVersion { get; set; }
    public bool? Mandatory { get; set; }
    public string? ReleaseNotes { get; set; }
    /// <summary>
    /// Hex digest of the package, compared case-insensitively. Null or blank skips verification.
    /// </summary>
    public string? Sha256 { get; set; }
    public DateTimeOffset? PublishedAt { get; set; }
    public IReadOnlyList<UpdateVersionInfo>? Versions { get; set; }
}

/// <summary>
/// Per-release entry carrying the same download, hash and note fields as the top-level manifest.
/// </summary>
public sealed class UpdateVersionInfo
{
    public string Version { get; set; } = string.Empty;
    public string DownloadUrl { get; set; } = string.Empty;
    public bool? Mandatory { get; set; }
    public string? ReleaseNotes { get; set; }
    public string? Sha256 { get; set; }
    public DateTimeOffset? PublishedAt { get; set; }
}
