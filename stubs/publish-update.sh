#!/usr/bin/env bash
# Stand-in for publishing a release on the update server: writes the package and the manifest
# that `python3 -m http.server PORT --bind 127.0.0.1 --directory DIR` then serves.
# Usage: stubs/publish-update.sh VERSION DIR BASE_URL
set -euo pipefail
version=$1 dir=$2 base_url=${3%/}
package="CondominiosNET.Tools-$version.zip"
mkdir -p "$dir"
rm -f "$dir/$package"
python3 -m zipfile -c "$dir/$package" "$(dirname "$0")/CondominiosNET.Tools.Host.exe"
sha256=$(sha256sum "$dir/$package" | cut -d' ' -f1)
cat > "$dir/updates.json" <<JSON
{
  "applicationId": "CondominiosNET.Tools",
  "channel": "stable",
  "latestVersion": "$version",
  "downloadUrl": "$base_url/$package",
  "sha256": "$sha256"
}
JSON
echo "Published $version: $dir/$package ($sha256)"
