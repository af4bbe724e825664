/*
 * Reports the editor's host identity to the local data layer: a fixed host name, the application
 * version constant, and the environment and legacy-database flag given at construction.
 */
using Pelberia.Data.Local;
using Pelberia.Editor.Model;

using System;

namespace Pelberia.Editor.Services.LocalData
{
    public class AppHostVersionInfo : IHostVersionInfo
    {
        public string Host => "editor";

        public Version Version => Constants.Application.AppVersion;

        public string Environment { get; }

        public bool UseLegacyDb { get; }

        public AppHostVersionInfo(string environment, bool useLegacydb)
        {
            Environment = environment;
            UseLegacyDb = useLegacydb;
        }
    }
}
