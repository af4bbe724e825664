using UnityEngine;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// What a deep link or PIN prompt shows of a space before it is opened.
    /// </summary>
    public class SpacePreviewInfo
    {
        public string Title;
        public Sprite Sprite;
        public bool TrainingSpace;
        /// <summary>
        /// The space is anchored to the room by a QR code.
        /// </summary>
        public bool IsQrCodeSpace;

        public SpacePreviewInfo()
        {
        }

        public SpacePreviewInfo(Sprite sprite, string title, bool trainingSpace, bool isQrCodeSpace)
        {
            Sprite = sprite;
            Title = title;
            TrainingSpace = trainingSpace;
            IsQrCodeSpace = isQrCodeSpace;
        }
    }
}
