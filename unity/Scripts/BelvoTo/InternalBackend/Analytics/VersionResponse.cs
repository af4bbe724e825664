using System.Collections.Generic;
using BelvoTo.UnityUtil;

namespace BelvoTo.InternalBackend.Analytics
{
    /// <summary>
    /// The version check's answer: the versions the backend accepts, its addresses and the hosts
    /// the app must reach.
    /// </summary>
    public class VersionResponse
    {
        public string minimumLiveVersion;
        public string maximumLiveVersion;
        public string platformLiveVersion;
        public string identityServerBaseUrl;
        public string storageBaseUrl;
        public string watermark;
        public string quickARAdressable;
        public BackendEndpoints BackendEndpoints;
        public List<HostCheckItem> HostCheckListV2;
    }
}
