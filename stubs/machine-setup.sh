#!/usr/bin/env bash
# Writes this machine's settings the way the product's setup does, through the project's own
# CMachineConfig and CDatabaseConfig: the Folder setting (product folder) and the database settings
# (a SQL login) into Mono's emulated registry (MONO_REGISTRY_PATH), logging on into the machine
# configuration file, and creates the product's folders, with the data exchange's folders
# (Data\InQueue, OutQueue, Success, Failed) that the file processes of part 008 read and fill.
# Usage (from a built checkout):
#   MONO_REGISTRY_PATH=<dir> bash stubs/machine-setup.sh <product folder> <server> <database> <user> <password>
set -euo pipefail
cd "$(dirname "$0")/.."
: "${MONO_REGISTRY_PATH:?set MONO_REGISTRY_PATH}"
mkdir -p "$1"
export SETUP_FOLDER="$(cd "$1" && pwd)/" SETUP_SERVER="$2" SETUP_DATABASE="$3" SETUP_USER="$4" SETUP_PASSWORD="$5"
MONO_IOMAP=all csharp -r:bin/VSFBase.dll -e '
Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\BeldaVex").Close();
var config = GARLAVEX.Platform.GlobalRegistry.MachineConfig;
config.GARLAVEXFolderPath = Environment.GetEnvironmentVariable("SETUP_FOLDER");
config.DatabaseConfig.Server = Environment.GetEnvironmentVariable("SETUP_SERVER");
config.DatabaseConfig.Database = Environment.GetEnvironmentVariable("SETUP_DATABASE");
config.DatabaseConfig.IntegratedSecurity = false;
config.DatabaseConfig.Username = Environment.GetEnvironmentVariable("SETUP_USER");
config.DatabaseConfig.Password = Environment.GetEnvironmentVariable("SETUP_PASSWORD");
config.Logging = true;
config.InstallSettings();
config.SaveSettings();
foreach (var folder in new[] { config.InQueue, config.OutQueue, config.SuccessPath, config.FailedPath })
	System.IO.Directory.CreateDirectory(folder);'
