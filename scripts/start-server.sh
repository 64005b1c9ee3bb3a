#!/usr/bin/env bash
# Starts the Minevan Analyze Service (the server) in console mode on PostgreSQL: installs and starts what is
# missing (scripts/setup.sh), creates the database "minevan" from Minevan.Rentalin.Server/sql/postgresql.sql when it does
# not exist, builds the service and runs it with its App.config.
set -e
cd "$(dirname "$0")/.."
bash scripts/setup.sh
if ! psql -h 127.0.0.1 -U minevan -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname='minevan'" | grep -q 1; then
  psql -h 127.0.0.1 -U minevan -d postgres -qc "CREATE DATABASE minevan"
  psql -h 127.0.0.1 -U minevan -d minevan -q -f Minevan.Rentalin.Server/sql/postgresql.sql
fi
dotnet build -v q -nologo Minevan.Analyze.Service/Minevan.Analyze.Service.csproj
cd Minevan.Analyze.Service/bin/Debug/net48
MONO_IOMAP=all exec mono Minevan.Analyze.Service.exe console
