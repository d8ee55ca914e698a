#!/bin/bash
# Starts the admin tool on this machine: builds it (see below), starts the SQL Server stand-in on
# 127.0.0.1:14330 (the port the kit's connection string names), then runs the program under Mono
# with the Windows programs' stand-ins (stubs/bin) on PATH and a registry of its own in .run/.
# On first start that registry gets Windows' list of SQL Server instances: MSSQLSERVER and INST1,
# and the program is installed there as its installer does (TargetDir, the kit's default config).
# WMI answers from .run/wmi.xml, a copy of stubs/System.Management/standalone.xml (a standalone
# machine); set WMI_REPOSITORY to a copy of stubs/System.Management/cluster.xml to run as a cluster node.
set -e
cd "$(dirname "$0")/.."
# The program is built while its code is newer than it: the self-update replaces it in place.
program=bin/Debug/net48/SQLDataCollectionServiceAdmin.exe
if [ ! -f "$program" ] || [ -n "$(find *.cs *.resx BitsUpdate ClusterManager Extensions Forms Helpers Resources stubs/System.* stubs/Microsoft.* SQLDataCollectionServiceAdmin.csproj -type f -newer "$program" -not -path '*/bin/*' -not -path '*/obj/*' -print -quit)" ]; then
    dotnet build SQLDataCollectionServiceAdmin.csproj -v q -nologo
fi
dotnet build stubs/SqlServer/SqlServer.csproj -v q -nologo
run="$PWD/.run"
instances="$run/registry/LocalMachine/software/microsoft/microsoft sql server/instance names/sql"
if [ ! -f "$instances/values.xml" ]; then
    mkdir -p "$instances"
    printf '<values>\n<value name="MSSQLSERVER" type="string">MSSQL10.MSSQLSERVER</value>\n<value name="INST1" type="string">MSSQL10.INST1</value>\n</values>\n' > "$instances/values.xml"
fi
mono stubs/SqlServer/bin/Debug/net48/SqlServer.exe 14330 "$run/repository.xml" &
trap "kill $!" EXIT
export PATH="$PWD/stubs/bin:$PATH" MONO_IOMAP=all MONO_REGISTRY_PATH="$run/registry"
if [ -z "$WMI_REPOSITORY" ]; then
    [ -f "$run/wmi.xml" ] || cp stubs/System.Management/standalone.xml "$run/wmi.xml"
    export WMI_REPOSITORY="$run/wmi.xml"
fi
if ! grep -qs TargetDir "$run/registry/LocalMachine/software/enterprise software solutions/sql data collection service/values.xml"; then
    mono /usr/lib/mono/4.5/installutil.exe "$program"
fi
mono "$program" "$@"
