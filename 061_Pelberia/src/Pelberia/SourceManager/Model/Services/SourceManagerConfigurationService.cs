/*
 * Reads the video settings from the application's appSettings and packs them into one
 * VideoConfiguration. Loading waits until Configuration is first read and then happens once.
 */
using System;
using System.Configuration;
using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.Model;

namespace Pelberia.SourceManager.Model.Services
{
    public class SourceManagerConfigurationService : ISourceManagerConfigurationService
    {
        /// <summary>
        /// Lazy&lt;T&gt; created from a factory delegate runs the loader once even under concurrent
        /// first access. If the loader throws, for example because AssetUploadUrl is missing, the
        /// exception is cached and rethrown on every later access.
        /// </summary>
        private readonly Lazy<VideoConfiguration> _configuration = new(LoadConfiguration);
        public VideoConfiguration Configuration => _configuration.Value;

        private static VideoConfiguration LoadConfiguration()
        {
            return new VideoConfiguration
            {
                AssetUploadUrl = GetAssetUploadUrl(),
                AssetUploadUrlNew = GetAssetUploadUrlNew(),
                VideoSdkLogLevel = GetVideoSdkLogLevel(),
                RtmpListenerUrl = GetRtmpListenerUrl()
            };
        }

        private static string GetAssetUploadUrl()
        {
            var address = ConfigurationManager.AppSettings["AppConfig.AssetUploadUrl"];
            if (string.IsNullOrEmpty(address))
                throw new Exception("AppConfig.AssetUploadUrl url is not specified");

            return address;
        }

        /// <summary>
        /// Removes exactly four characters when the value ends in "/api", so "X/api" becomes "X".
        /// Values ending in "/api/" or "/API" are left unchanged.
        /// </summary>
        private static string GetAssetUploadUrlNew()
        {
            var address = GetAssetUploadUrl();
            if (address.EndsWith("/api", StringComparison.InvariantCulture))
                address = address.Substring(0, address.Length - 4);

            return address;
        }

        /// <summary>
        /// Maps an empty setting to null, so callers see either null or a non-empty string.
        /// </summary>
        private static string GetVideoSdkLogLevel()
        {
            var logLevel = ConfigurationManager.AppSettings["AppConfig.VidSdkLogLevel"];
            if (String.IsNullOrEmpty(logLevel))
            {
                return null;
            }
            return logLevel;
        }

        /// <summary>
        /// A missing or empty setting yields null; a value that is not an absolute URI makes the
        /// Uri constructor throw.
        /// </summary>
        private static Uri GetRtmpListenerUrl()
        {
            var logLevel = ConfigurationManager.AppSettings["AppConfig.RtmpListenerUrl"];
            if (String.IsNullOrEmpty(logLevel))
            {
                return null;
            }
            return new Uri(logLevel);
        }
    }
}
