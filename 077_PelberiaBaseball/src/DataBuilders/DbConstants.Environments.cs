/*
 * Resolves an environment name to a host name template with a {0} slot. Both templates are public,
 * so code can also read them directly instead of going through GetByName.
 */
using System;
using static System.CommonContract;

namespace Pelberia.Baseball.DataBuilders
{
    public static partial class DbConstants
    {
        public static class Environments
        {
            public const string Orange = "https://{0}-stage.vendor.example";

            public const string Green = "https://{0}.vendor.example";

            public static string GetByName(string name)
            {
                RequiresArgumentNotNull(name, nameof(name));

                // Case and outer spaces are ignored; an unmatched name throws
                // NotSupportedException<string>.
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
