/*
 * Resolves storage paths: the database folder, per-user data and settings paths keyed by user name
 * or API key, server data paths by ServerDataType, shared user and app option paths, and the last
 * crash file name.
 */
using System.Collections.Generic;
using SelveVia.Enums;

namespace SelveVia.Interfaces
{
    public interface IPathManager
    {
        string DatabaseFolder { get; }
        string GetLocalUserDataDbPathFor(string userNameOrApi);
        string GetLocalUserSpecificSettingsPathFor(string userNameOrApi);
        string GetLocalServerDataDbPath(ServerDataType serverDataType);
        string LocalSharedUserPath { get; }
        string LocalAppOptionsPath { get; }
        IEnumerable<string> GetCreatedDataXmlForAllUsers();
        string LastCrashFileName { get; }
    }
}
