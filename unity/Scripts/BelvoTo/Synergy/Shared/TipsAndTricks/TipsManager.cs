using System;
using System.Linq;
using System.Threading.Tasks;
using BelvoTo.ContentSystem;
using BelvoTo.InternalBackend;
using Synergy.SynergyAppState;
using Newtonsoft.Json;
using UnityEngine;

namespace BelvoTo.Synergy.Shared.TipsAndTricks
{
    /// <summary>The tips and tricks shown to users: read from the workspace's tips file and published as the tip state.</summary>
    public class TipsManager : MonoBehaviour
    {
        /// <summary>The tag of the workspace file holding the tips (a JSON tip collection).</summary>
        public const string TipsTag = "|sxr|tips";

        private TipState _tipState;
        private StorageManager _storageManager;

        public void Init(StorageManager storageManager)
        {
            _storageManager = storageManager;
            if (_tipState == null)
            {
                _tipState = new TipState();
                _tipState.Publish();
            }
            _ = LoadTips();
        }

        private async Task LoadTips()
        {
            var (files, _) = await _storageManager.ListFilesAsync(new[] { TipsTag });
            if (files == null || files.Count == 0)
                return;
            var json = await _storageManager.ReadFileAsAsciiStringAsync(files[0]);
            try
            {
                var tips = JsonConvert.DeserializeObject<TipCollection>(json ?? "");
                if (tips != null)
                    _tipState.Tips.Set(tips);
            }
            catch (JsonException e)
            {
                Debug.LogWarning("[TipsManager] The tips could not be read: " + e.Message);
            }
        }

        /// <summary>A tip's picture: the workspace file the tip names, its bytes as stored.</summary>
        public async void GetTipsImage(string imageFileId, Action<byte[]> onSuccess, Action<SynergyHttpError> onError)
        {
            if (string.IsNullOrEmpty(imageFileId))
            {
                return;
            }
            var (info, error) = await _storageManager.GetNewestFileInfoAsync(imageFileId);
            byte[] bytes = null;
            if (error == null)
            {
                (bytes, error) = await _storageManager.ReadFileBytesAsync(info);
            }
            if (error != null)
            {
                onError?.Invoke(error);
                return;
            }
            onSuccess?.Invoke(bytes);
        }

        /// <summary>A tip names the platforms it is for; one that names none is for all.</summary>
        public bool IsTipIncludedOnPlatform(Tip tip, PlatformState.Type platform)
        {
            return tip.platforms == null || tip.platforms.Count == 0 ||
                   tip.platforms.Any(name => string.Equals(name, platform.ToString(), StringComparison.OrdinalIgnoreCase));
        }
    }
}
