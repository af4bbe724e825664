using System;
using System.Text;
using Pelberia.Baseball;
using Pelberia.Baseball.Model;
using Pelberia.Common.Security;
using Pelberia.Data;
using Pelberia.Data.Entities;
using Pelberia.Data.Local;
using Pelberia.Data.Local.Storage;
using static System.CommonContract;
using IUserProfile = Pelberia.Baseball.Data.Offline.IUserProfile;

namespace LanvaLix.Local
{
    /// <summary>
	/// A camera used in sensor capture at an offline captured game.
	/// </summary>
    // Used directly as a rest data entity for communicating between
    // backend systems and programming clients
#pragma warning disable 809
    public sealed class Camera : BaseDataEntity, ICamera
    {
        // SECURITY
        // At some point in the console client (for 2.0 rel), cameras
        // were given a SourcEncrypted field to store the new encrypted
        // source information.  Unfortunately the name source was already
        // being used for the Camera.Source property which contains the
        // physical camera source (usually a url).  So to prevent unnecessary
        // database Limited String Replace table updates, that Source
        // property is going to remain as is to prevent running out of string
        // values in the table.
        // Same results, less changes.
        private string? _sourceDecrypted = null;
        private byte[]? _sourceEncrypted = null;

        /// <summary>
        /// Plain source for callers; it is filled either by the legacy Address property or by
        /// Decrypt, and stays null until one of them runs.
        /// </summary>
        string ICamera.Address
        {
            get => _sourceDecrypted!;
            set
            {
                RequiresArgumentNotNull(value, nameof(value));
                _sourceDecrypted = value;
            }
        }

        /// <summary>
        /// The unit the camera is attached to.  Values are Arm, Body, and Bat.
        /// </summary>
        public string? Angle { get; set; }

        /// <summary>
        /// The unique id of the camera assigned by the Pelberia API.
        /// </summary>
        public string? CameraId { get; set; }

        /// <summary>
        /// If the camera has the capture audio option enabled.
        /// </summary>
        public bool EnableAudio { get; set; }

        /// <summary>
        /// Status to indicate the camera needs data to be live encoded instead of 
        /// saved for later retrieval. Applicable only for 1080p camera types. Enabling
        /// this option prevents raw video files to be generated.
        /// </summary>
        public bool LiveEncode { get; set; }

        /// <summary>
        /// The display name of the camera that users will see.
        /// </summary>
        public string? Name { get; set; }

        /// <summary>
        /// Legacy records stored the plain source here. Once an encrypted source exists it reads as
        /// null, so a later save never writes the plain text back.
        /// </summary>
        [Obsolete("Legacy database deserialization only.", true)]
        public string? Address
        {
            get => _sourceEncrypted == null ? _sourceDecrypted : null;
            set => _sourceDecrypted = value;
        }

        /// <summary>
        /// The encrypted bytes persist under the existing Source name, so the stored schema keeps
        /// its old column.
        /// </summary>
        [Obsolete("Database deserialization only.", true)]
        public byte[]? Source
        {
            get => _sourceEncrypted;
            set => _sourceEncrypted = value;
        }

        public override string? Id => CameraId;

        public override string GetDescriptor() => ToString();

        public override string ToString() => Name + " (" + Angle + ")";

        /// <summary>
        /// Must run after loading and before ICamera.Address is read. With no encrypted bytes, any
        /// legacy plain value is kept as is.
        /// </summary>
        internal void Decrypt(IEncryptionService encryption, IUserProfile user)
        {
            if (_sourceEncrypted == null)
            {
                return;
            }

            try
            {
                // Decrypt the source
                _sourceDecrypted = encryption.DecryptToString(_sourceEncrypted!, GetEncryptionEntropy(user));
            }
            catch (Exception ex)
            {
                this.LogWarning("OfflineData", ex, "Failed to decrypt {AngleName} camera {CameraName} source.", Angle, Name);

                // On failure the bytes are dropped, so Address falls back to any plain value and
                // the next save no longer stores the unreadable bytes.
                _sourceEncrypted = null;
            }
        }

        /// <summary>
        /// Call before saving. A failure clears the encrypted bytes rather than keeping a stale
        /// value.
        /// </summary>
        internal void Encrypt(IEncryptionService encryption, IUserProfile user)
        {
            try
            {
                _sourceEncrypted = encryption.EncryptToBytes(_sourceDecrypted!, GetEncryptionEntropy(user));
            }
            catch (Exception ex)
            {
                this.LogWarning("OfflineData", ex, "Failed to encrypt {AngleName} camera {CameraName} source.", Angle, Name);

                _sourceEncrypted = null;
            }
        }

        /// <summary>
        /// The entropy binds the ciphertext to this user and camera, so a changed user id, user
        /// name or CameraId makes an existing source undecryptable.
        /// </summary>
        private byte[] GetEncryptionEntropy(IUserProfile user)
        {
            if (user == null)
            {
                throw new NotAuthenticatedLocalDbException();
            }

            // Entropy needs a camera id; this also stops unsaved cameras from being encrypted.
            if (string.IsNullOrEmpty(CameraId))
            {
                throw new InvalidOperationException($"Cannot encrypt {GetType().Name} because {nameof(CameraId)} is null or empty.");
            }

            return Encoding.UTF8.GetBytes($"Pelberia.Baseball.Logger.{user!.UserId}.{user.UserName}.Camera.{CameraId}");
        }
    }
#pragma warning restore 809
}
