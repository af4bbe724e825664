using UnityEngine;

namespace Pelberia.Common.Multiplayer.Avatars
{
    /// <summary>How an avatar is shown in the camera box: the texture it is drawn into, or the holder it stands in.</summary>
    public class CameraBoxSettings
    {
        public float CameraSize = 0.5f;
        public Vector2 HaloSize;
        public bool ShowHalo;
        public bool ShowHands;
        public bool TransparentBackground;
        public RenderTexture AvatarTexture;
        public Transform LocalHolderParent;
        public float LocalScaleFactor = 1f;
        public Vector3 LocalHeadOffset;
        public Vector3 LocalHandPosOffset;
        public Vector3 LocalHandRotOffset;
        public Vector3 LocalShoesOffset;
    }

    /// <summary>
    /// A box with its own camera where an avatar is shown apart from the scene (the avatar menus'
    /// previews): the avatar is placed in the box, or under a holder the settings give, turned to
    /// the angle the user drags it to, and the camera draws it into the settings' texture.
    /// </summary>
    public class AvatarCameraBox : MonoBehaviour
    {
        [SerializeField] private Camera _camera;
        [SerializeField] private Transform _avatarAnchor;
        [SerializeField] private GameObject _halo;

        private SynergyAvatar _avatar;
        private CameraBoxSettings _settings;

        public SynergyAvatar Avatar => _avatar;

        public static RenderTexture GetTexture(int width, int height)
        {
            return new RenderTexture(width, height, 24);
        }

        public void OpenAvatarCamera(SynergyAvatar avatar, CameraBoxSettings settings)
        {
            _avatar = avatar;
            _settings = settings;
            gameObject.SetActive(true);
            if (_camera != null)
            {
                _camera.orthographic = true;
                _camera.orthographicSize = settings.CameraSize;
                _camera.targetTexture = settings.LocalHolderParent == null ? settings.AvatarTexture : null;
                _camera.backgroundColor = settings.TransparentBackground ? new Color(0, 0, 0, 0) : _camera.backgroundColor;
                _camera.enabled = settings.LocalHolderParent == null;
            }
            if (_halo != null)
            {
                _halo.SetActive(settings.ShowHalo);
            }
            if (avatar != null)
            {
                var parent = settings.LocalHolderParent != null ? settings.LocalHolderParent : (_avatarAnchor != null ? _avatarAnchor : transform);
                avatar.transform.SetParent(parent, false);
                avatar.transform.localPosition = Vector3.zero;
                avatar.transform.localScale = Vector3.one * settings.LocalScaleFactor;
            }
        }

        public RenderTexture GetAvatarTexture()
        {
            return _settings?.AvatarTexture;
        }

        public void SetAvatarAngle(float angle)
        {
            if (_avatar != null)
            {
                _avatar.transform.localRotation = Quaternion.Euler(0f, angle, 0f);
            }
        }

        public void CloseAvatarCamera()
        {
            if (_camera != null)
            {
                _camera.targetTexture = null;
                _camera.enabled = false;
            }
            _avatar = null;
            _settings = null;
            gameObject.SetActive(false);
        }
    }
}
