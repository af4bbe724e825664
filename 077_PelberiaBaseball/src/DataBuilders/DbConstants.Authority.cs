/*
 * Resolves an environment name to an authority base address with the same trim, lower-case and
 * switch steps as the other GetByName lookups in DbConstants, and exposes a test user name.
 */
using System;
using static System.CommonContract;

namespace Pelberia.Baseball.DataBuilders;

public static partial class DbConstants
{
    public static class Authority
    {
        private const string Orange = "https://auth-stage.vendor.example";
        private const string Green = "https://auth.vendor.example";

        public const string TestUser = "user";

        public static string GetByName(string name)
        {
            RequiresArgumentNotNull(name, nameof(name));

            // Only "orange" and "green" resolve after normalising; any other name throws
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
