/*
 * Exposes the application's configuration values read from the executable's appSettings section,
 * each looked up by a fixed key when the property is read. Environment classifies the build: an
 * empty value means production, and one mentioning preview or beta means beta. Boolean options are
 * parsed with a fallback. A private helper rewrites a boolean setting in the config file and
 * refreshes the section so later reads see the new value.
 */
using System;
using System.Configuration;
using ReactiveUI;
using Serilog;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services
{
    public class AppConfigurationService : ReactiveObject, IAppConfigurationService
    {
        public string? Environment => ConfigurationManager.AppSettings["AppConfig.Environment"];

        public string AuthorityUrl => ConfigurationManager.AppSettings["AppConfig.AuthorityUrl"];

        public string WebApiUrl => ConfigurationManager.AppSettings["AppConfig.WebApiUrl"];

        public string RemoteCheckUrl => ConfigurationManager.AppSettings["AppConfig.RemoteCheckUrl"];

        public string PluginUrl => ConfigurationManager.AppSettings["AppConfig.PluginUrl"];

        public string VideoDeliveryHost => ConfigurationManager.AppSettings["AppConfig.VideoDeliveryHost"];
        
        public string? CustomUriScheme => ConfigurationManager.AppSettings["AppConfig.CustomUriScheme"];

        public bool AllowForceOffline => GetBoolOption("AppConfig.AllowForceOffline");

        public bool AllowSportIcon => GetBoolOption("AppConfig.AllowSportIcon");

        /// <summary>
        /// A missing or empty Environment setting counts as production.
        /// </summary>
        public bool IsProduction => string.IsNullOrEmpty(Environment);

        /// <summary>
        /// Case-insensitive substring match, so "Beta-2" or "PREVIEW" both count as beta.
        /// </summary>
        public bool IsBeta => !string.IsNullOrEmpty(Environment)
                              && (Environment.ToLowerInvariant().Contains("preview") || Environment.ToLowerInvariant().Contains("beta"));

        public bool IsPublic => IsProduction || IsBeta;

        public string? HttpProxy => ConfigurationManager.AppSettings["AppConfig.HttpProxy"];

        public string BralavanAuthorityUrl => ConfigurationManager.AppSettings["AppConfig.BralavanAuthorityUrl"];

        public string BralavanTokenEndpoint => ConfigurationManager.AppSettings["AppConfig.BralavanTokenEndpoint"];
        
        public string ExternalAssetEndpoint => ConfigurationManager.AppSettings["AppConfig.ExternalAssetEndpoint"];

        private static bool GetBoolOption(string key, bool defaultValue = false)
        {
            try
            {
                // A missing key yields null, which fails TryParse and returns defaultValue;
                // parsing accepts "true"/"false" in any letter case.
                return bool.TryParse(ConfigurationManager.AppSettings[key], out var v) ? v : defaultValue;
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Failed to get application configuration for {ConfigKey}", key);
                // On an exception the result is false, not defaultValue.
                return false;
            }
        }

        private static void UpdateBoolOption(string key, bool value)
        {
            try
            {
                var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                // Removing before adding makes the new value replace any existing entry for the
                // key.
                config.AppSettings.Settings.Remove(key);
                config.AppSettings.Settings.Add(key, value.ToString());

                config.Save(ConfigurationSaveMode.Modified);
                // Refreshing forces the next AppSettings read to load the saved file instead of
                // the cached section.
                ConfigurationManager.RefreshSection("appSettings");
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so callers cannot tell whether the value was
                // saved.
                Log.Warning(ex, "Failed to update application configuration for {ConfigKey}, {ConfigValue}", key, value);
            }
        }
    }
}
