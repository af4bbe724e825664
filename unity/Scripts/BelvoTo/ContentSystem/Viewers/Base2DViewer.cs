/*
 * Loads an image file onto a flat panel. GetLocalFilePath finds or downloads the file,
 * LoadImageAsync turns it into a texture, and Show puts the texture on the RawImage and stretches
 * the panel to the texture's aspect.
 */
using System.Threading.Tasks;
using BelvoTo.ContentSystem.DataManagement;
using BelvoTo.InternalBackend;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>
    /// A viewer of flat content (an image, a document's page): the picture on a panel sized to its
    /// aspect, one metre high.
    /// </summary>
    public class Base2DViewer : ContentViewerBase
    {
        [SerializeField] protected RawImage _image;

        public Texture2D Texture { get; private set; }

        public override async Task<(bool, SynergyHttpError)> LoadContentAsync()
        {
            var path = await GetLocalFilePath();
            var (success, texture) = await path.LoadImageAsync(default);
            if (!success)
            {
                return (false, new SynergyHttpError(System.Net.HttpStatusCode.UnsupportedMediaType, $"Could not show {_fileName}"));
            }
            Show(texture);
            return (true, null);
        }

        protected void Show(Texture2D texture)
        {
            Texture = texture;
            if (_image != null)
            {
                _image.texture = texture;
            }
            // A 1920×1080 texture gives a panel 1.78 wide and 1 high. A null texture or a zero
            // height gives a square.
            var aspect = texture != null && texture.height > 0 ? (float)texture.width / texture.height : 1f;
            transform.localScale = new Vector3(aspect, 1f, 1f);
        }

        /// <summary>
        /// Width and height are read back from the scale that Show set. The depth is a fixed 0.01.
        /// </summary>
        public override Vector3 GetContentSize() => new Vector3(transform.localScale.x, transform.localScale.y, 0.01f);
    }
}
