using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer
{
    /// <summary>
    /// Image element data object for import/export purpose
    /// </summary>
    public class ImageElementData
    {
        private string _imageDataId;
        private string _imageDataFileName;
        private bool _isImageDataSaved;
        private bool _isImageUploadedToServer;

        /// <summary>
        /// Gets or sets ImageDataId of ImageElementData
        /// </summary>
        public string ImageDataId { get { return _imageDataId; } set { _imageDataId = value; } }

        /// <summary>
        /// Gets or sets ImageDataFileName of ImageElementData
        /// </summary>
        public string ImageDataFileName { get { return _imageDataFileName; } set { _imageDataFileName = value; } }

        /// <summary>
        /// Gets or sets IsImageDataSaved of ImageElementData
        /// </summary>
        public bool IsImageDataSaved { get { return _isImageDataSaved; } set { _isImageDataSaved = value; } }

        /// <summary>
        /// Gets or sets IsImageUploadedToServer of ImageElementData
        /// </summary>
        public bool IsImageUploadedToServer { get { return _isImageUploadedToServer; } set { _isImageUploadedToServer = value; } }

        /// <summary>
        /// There is no parameterless constructor, so Json.NET binds this one by parameter name. The
        /// two saved flags are then set through their setters.
        /// </summary>
        public ImageElementData(string imageDataId, string imageDataFileName)
        {
            _imageDataId = imageDataId;
            _imageDataFileName = imageDataFileName;
        }

        /// <summary>
        /// Gets image element datas from json string
        /// </summary>
        /// <param name="jsonString">Json string</param>
        /// <returns>list of image element datas or null</returns>
        public static List<ImageElementData> FromJson(string jsonString)
        {
            // Any parse failure gives null instead of an exception, so callers cannot tell bad
            // JSON from a list with no images.
            try
            {
                var imageElements = JsonConvert.DeserializeObject<List<ImageElement>>(jsonString)
                                         .Where(x => x.GraphicsElementType == ShapeType.ImageElement);
                if (!imageElements.Any())
                {
                    // Returns null, not an empty list, when no image elements exist.
                    return null;
                }
                else
                {
                    // One entry per image element. An entry is null if that element has no
                    // ImageData.
                    return imageElements.Select(imageElement => imageElement.ImageData).ToList();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
