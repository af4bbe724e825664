using System;
using System.Linq;
using BelvoTo.Utilities;
using UnityEngine;

namespace BelvoTo.InternalBackend
{
    /// <summary>
    /// The running app's version (Application.version, "major.minor.build") and comparisons of
    /// versions given as numbers or as text.
    /// </summary>
    public class ApplicationInformationUtility : MonoSingleton<ApplicationInformationUtility>
    {
        /// <summary>What the app tells about itself to the backend.</summary>
        public class ApplicationClientInformation
        {
            public string Version;
        }

        private int[] Parts => GetVersionFromString(Application.version);

        public string VersionString => $"{VersionMajor}.{VersionMinor}.{VersionBuild}";
        public int VersionMajor => Parts[0];
        public int VersionMinor => Parts[1];
        public int VersionBuild => Parts[2];

        public ApplicationClientInformation ClientInformation => new ApplicationClientInformation { Version = VersionString };

        public int[] GetVersionArray()
        {
            return new[] { VersionMajor, VersionMinor, VersionBuild };
        }

        /// <summary>
        /// "3.4.1" as {3, 4, 1}; missing or unreadable parts count as 0, and there are always at
        /// least three.
        /// </summary>
        public static int[] GetVersionFromString(string version)
        {
            var numbers = (version ?? "").Split('.')
                .Select(part => int.TryParse(new string(part.TakeWhile(char.IsDigit).ToArray()), out var n) ? n : 0)
                .ToList();
            while (numbers.Count < 3)
            {
                numbers.Add(0);
            }
            return numbers.ToArray();
        }

        /// <summary>
        /// Below 0 when a is the older version, 0 when they are the same, above 0 when a is newer;
        /// a missing part counts as 0.
        /// </summary>
        public static int VersionCompare(int[] a, int[] b)
        {
            a ??= Array.Empty<int>();
            b ??= Array.Empty<int>();
            for (var i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                var difference = (i < a.Length ? a[i] : 0).CompareTo(i < b.Length ? b[i] : 0);
                if (difference != 0)
                {
                    return difference;
                }
            }
            return 0;
        }

        public static int VersionCompare(int[] a, string b) => VersionCompare(a, GetVersionFromString(b));

        public static int VersionCompare(string a, int[] b) => VersionCompare(GetVersionFromString(a), b);

        public static int VersionCompare(string a, string b) => VersionCompare(GetVersionFromString(a), GetVersionFromString(b));
    }
}
