using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using Modules.BackendConnection;
using Synergy.SynergyAppState;

namespace BelvoTo.ContentSystem
{
    /// <summary>
    /// The content system's way to the selected workspace's storage, over the backend client:
    /// the workspace in use, its files' information and thumbnails, its meetings, and PINs.
    /// </summary>
    public class StorageManager
    {
        private readonly BackendConnection _backend;

        public StorageManager(BackendConnection backend)
        {
            _backend = backend;
        }

        public BackendConnection GetBackend()
        {
            return _backend;
        }

        /// <summary>
        /// The storage API's address, for the routes the scripts name themselves.
        /// </summary>
        public string GetFullEndpointURL()
        {
            return _backend.GetFullEndpointURL();
        }

        public string GetWorkSpace()
        {
            return _backend.WorkspaceId;
        }

        public void SetWorkspace(string workspaceId)
        {
            _backend.SetWorkspace(workspaceId);
        }

        public Task<(BackendFileInfo, SynergyHttpError)> GetNewestFileInfoAsync(string fileId)
        {
            return _backend.GetFileInfo(fileId);
        }

        public Task<(byte[], SynergyHttpError)> GetThumbnailAsync(BackendFileInfo fileInfo)
        {
            return _backend.DownloadThumbnail(fileInfo.id);
        }

        public async Task<(IEnumerable<SynergyMeeting>, SynergyHttpError)> GetSynergyMeetings()
        {
            var (meetings, error) = await _backend.GetMeetings(CancellationToken.None);
            return (meetings, error);
        }

        public Task<(PinResponse, SynergyHttpError)> GetPinResponse(string pin)
        {
            return _backend.GetPinResponse(pin);
        }
    }
}
