using System.Collections.Generic;
using System.Linq;
using BelvoTo.InternalBackend;
using UnityEngine;

namespace BelvoTo.ContentSystem
{
    /// <summary>
    /// The builds an environment (or new space) file lists, one per platform and the app version
    /// it needs: the one for this platform and version is what can be loaded here.
    /// </summary>
    public class FilePlatformWrapper
    {
        public class PlatformBuild
        {
            public string Platform;
            public string MinimumVersion;
            public string ID;
        }

        public List<PlatformBuild> Platforms = new List<PlatformBuild>();

        /// <summary>The id of the newest build for this platform that this app version can load, or null.</summary>
        public string GetVersionedPlatformID()
        {
            var version = ApplicationInformationUtility.Instance.GetVersionArray();
            return Platforms?
                .Where(build => build.Platform == Application.platform.ToString()
                                && ApplicationInformationUtility.VersionCompare(build.MinimumVersion ?? "0.0.0", version) <= 0)
                .OrderByDescending(build => ApplicationInformationUtility.GetVersionFromString(build.MinimumVersion), Comparer<int[]>.Create(ApplicationInformationUtility.VersionCompare))
                .FirstOrDefault()?.ID;
        }
    }
}
