/*
 * Maps an environment name to a stream address template for that environment. The template keeps a
 * {0} slot, and GetByName leaves it for the caller to fill.
 */
using System;
using static System.CommonContract;

namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class AssetUris
        {
            private const string Orange = "https://asset-stage.vendor.example/{0}/hls/master.m3u8";

            private const string Green = "https://asset.vendor.example/{0}/hls/master.m3u8";

            public static string GetByName(string name)
            {
                RequiresArgumentNotNull(name, nameof(name));

                // The name is trimmed and lower-cased first, so " Green" or "ORANGE" still match.
                // Any other name reaches the default branch and throws
                // NotSupportedException<string> carrying the name as passed.
                switch (name.Trim().ToLower())
                {
                    case "orange":
                        return Orange;

                    case "green":
                        return Green;

                    default:
                        throw new NotSupportedException<string>(name);
                }
            }
        }
    }
}
