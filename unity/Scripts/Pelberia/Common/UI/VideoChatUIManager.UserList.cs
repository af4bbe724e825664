using System.Linq;
using Photon.Pun;

namespace Pelberia.Common.UI
{
    public partial class VideoChatUIManager
    {
        /// <summary>
        /// Lists the users of the session who can be called (everyone but the local user, by
        /// name); the list is rebuilt only when those users change, so a click keeps its user.
        /// </summary>
        private void UpdateUserList()
        {
            if (_userList == null || _multiplayerManager == null)
            {
                return;
            }
            var callable = _multiplayerManager.GetActiveSessionUsers()
                .Where(user => user.ActorNumber != PhotonNetwork.LocalPlayer.ActorNumber)
                .OrderBy(user => user.UserName)
                .ToList();
            if (callable.Select(u => u.ActorNumber).SequenceEqual(_sessionUsersList.Select(u => u.ActorNumber)))
            {
                return;
            }
            _userList.RemoveAllItems();
            _sessionUsersList.Clear();
            foreach (var user in callable)
            {
                _userList.AddItem(user.UserName);
                _sessionUsersList.Add(user);
            }
        }
    }
}
