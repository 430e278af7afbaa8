namespace CondominiosNET.Tools.Launcher.Core;

/// <summary>
/// Simple version comparison.
/// Strategy:
/// - If versions parse as System.Version, compare normally.
/// - Else, compare the strings ordinally, ignoring case; an update is available when the local one sorts first.
/// </summary>
public sealed class SimpleUpdateDecider : IUpdateDecider
{
    public bool IsUpdateRequired(string? localVersion, UpdateManifest manifest)
    {
        // A blank LatestVersion never triggers an update.
        if (string.IsNullOrWhiteSpace(manifest.LatestVersion))
        {
            return false;
        }

        // With nothing installed, any published version is taken.
        if (string.IsNullOrWhiteSpace(localVersion))
        {
            return true;
        }

        if (Version.TryParse(localVersion, out var local) && Version.TryParse(manifest.LatestVersion, out var remote))
        {
            return remote > local;
        }

        // Used when either side fails to parse, e.g. "1.0.0-beta"; ordinal order puts "1.10"
        // before "1.9".
        return string.Compare(localVersion, manifest.LatestVersion, StringComparison.OrdinalIgnoreCase) < 0;
    }

    /// <summary>
    /// A missing Mandatory value counts as not mandatory.
    /// </summary>
    public bool IsUpdateMandatory(UpdateManifest manifest) => manifest.Mandatory == true;
}
