#!/usr/bin/env bash
# Makes a module update of the store database connector (003) for the admin service to apply: the
# connector built from its source with a higher assembly version, and its setup file (a
# ModuleUpgradeManifest) named to match the module's UpdateFilemask, RMSAppConnector_update*.
# Usage (from a built checkout): bash stubs/connector-update.sh <product folder> <version> <setup file name>
#   e.g. bash stubs/connector-update.sh run/BeldaVex 1.0.1.0 RMSAppConnector_update2.xml
# writes <product folder>/Central/Common_Bin/GARLAVEXAppConnectorsRMS12.dll and the setup file.
set -euo pipefail
cd "$(dirname "$0")/.."
out="$1/Central/Common_Bin"
mkdir -p "$out"
echo "[assembly: System.Reflection.AssemblyVersion(\"$2\")]" > "$out/version.cs"
mcs -t:library -nowarn:108,114,162,168,169,219,414,612,618,649,67 -out:"$out/GARLAVEXAppConnectorsRMS12.dll" \
  -r:bin/VSFBase.dll -r:bin/VSFEntities.dll -r:bin/VSFAdmin.dll -r:bin/PosSession.dll -r:System.Data -r:System.Xml \
  -r:System.Drawing -r:System.Windows.Forms -r:System.Configuration.Install -r:System.EnterpriseServices \
  003_GARLAVEXAppConnectorsRMS12/src/*.cs "$out/version.cs"
rm "$out/version.cs"
cat > "$out/$3" <<'EOF'
<ModuleUpgradeManifest xmlns="http://www.data.example/2005/1/Data">
  <ModuleName>RMS12_Connector</ModuleName>
  <Layer>Connector</Layer>
  <AdminDLL>
    <Name>GARLAVEXAppConnectorsRMS12.dll</Name>
    <Type>DLL</Type>
    <Location>ApplicationPath</Location>
  </AdminDLL>
  <ModuleFiles />
</ModuleUpgradeManifest>
EOF
