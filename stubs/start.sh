#!/bin/bash
# Starts the admin tool on this machine: builds it, starts the SQL Server stand-in on
# 127.0.0.1:14330 (the port the kit's connection string names), then runs the program under Mono
# with the Windows programs' stand-ins (stubs/bin) on PATH and a registry of its own in .run/.
# On first start that registry gets Windows' list of SQL Server instances: MSSQLSERVER and INST1.
# Set WMI_REPOSITORY to a copy of stubs/System.Management/cluster.xml to run as a cluster node.
set -e
cd "$(dirname "$0")/.."
dotnet build SQLDataCollectionServiceAdmin.csproj -v q -nologo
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
mono bin/Debug/net48/SQLDataCollectionServiceAdmin.exe "$@"
