using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using Synergy.ApplicationUI;
using UnityEngine;

namespace Pelberia.Common.Multiplayer.Avatars
{
    /// <summary>
    /// A user's avatar: its head and the trackers of its hands (what tools held by the user attach
    /// to), the avatar settings it is dressed in, and the equipment it carries.
    /// </summary>
    public class SynergyAvatar : MonoBehaviour, IPlayerAvatar
    {
        [SerializeField] private Transform _head;
        [SerializeField] private GameObject _leftHandTrackerObject;
        [SerializeField] private GameObject _rightHandTrackerObject;
        [SerializeField] private Transform _equipmentRoot;

        private readonly List<string> _equipmentIds = new List<string>();

        public GameObject LeftHandTrackerObject => _leftHandTrackerObject;
        public GameObject RightHandTrackerObject => _rightHandTrackerObject;

        /// <summary>What the avatar is dressed in.</summary>
        public AvatarSettings Settings { get; private set; }

        /// <summary>The ids of the equipment files the avatar carries.</summary>
        public IReadOnlyList<string> EquipmentIds => _equipmentIds;

        public Transform GetHeadTransform()
        {
            return _head != null ? _head : transform;
        }

        /// <summary>Where the avatar is and looks: its head.</summary>
        public Transform GetTransform()
        {
            return GetHeadTransform();
        }

        public void SetAvatarSettings(AvatarSettings settings)
        {
            Settings = settings;
        }

        /// <summary>Only the colours changed: the settings are taken over as they are.</summary>
        public void UpdateColors(AvatarSettings settings)
        {
            Settings = settings;
        }

        /// <summary>Carries exactly the equipment of these ids: new pieces are put on, the others taken off.</summary>
        public Task UpdateEquipment(List<string> equipmentIds)
        {
            var wanted = (equipmentIds ?? new List<string>()).Distinct().ToList();
            var root = _equipmentRoot != null ? _equipmentRoot : transform;
            foreach (var id in _equipmentIds.Except(wanted).ToList())
            {
                var piece = root.Find(EquipmentName(id));
                if (piece != null)
                {
                    Destroy(piece.gameObject);
                }
                _equipmentIds.Remove(id);
            }
            foreach (var id in wanted.Except(_equipmentIds).ToList())
            {
                var piece = new GameObject(EquipmentName(id));
                piece.transform.SetParent(root, false);
                _equipmentIds.Add(id);
            }
            return Task.CompletedTask;
        }

        /// <summary>The avatar goes back to how the user is dressed, without any equipment.</summary>
        public void UserResetWithoutEquipment()
        {
            UpdateEquipment(null);
        }

        private static string EquipmentName(string id)
        {
            return "Equipment " + id;
        }
    }
}
