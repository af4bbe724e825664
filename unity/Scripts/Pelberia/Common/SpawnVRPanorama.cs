using System;
using UnityEngine;

namespace Pelberia.Common
{
    /// <summary>
    /// Pictures of the space for its file: a panorama taken all around from where the user stands
    /// (kept as PanoThumbnailImage) and a thumbnail of what the user sees.
    /// </summary>
    public class SpawnVRPanorama : MonoBehaviour
    {
        [SerializeField] private Vector2Int _panoramaSize = new Vector2Int(2048, 512);
        [SerializeField] private Vector2Int _thumbnailSize = new Vector2Int(512, 288);

        public Texture2D PanoThumbnailImage { get; private set; }

        /// <summary>Takes the panorama: four quarter views turned about the user, side by side; onDone when it is there.</summary>
        public void TakePanorama(Action onDone)
        {
            var camera = Camera.main;
            var panorama = new Texture2D(_panoramaSize.x, _panoramaSize.y, TextureFormat.RGB24, false);
            if (camera != null)
            {
                var rotation = camera.transform.rotation;
                int quarter = _panoramaSize.x / 4;
                for (int i = 0; i < 4; i++)
                {
                    camera.transform.rotation = Quaternion.Euler(0f, rotation.eulerAngles.y + i * 90f, 0f);
                    var view = Render(camera, quarter, _panoramaSize.y);
                    for (int y = 0; y < _panoramaSize.y; y++)
                        for (int x = 0; x < quarter; x++)
                            panorama.SetPixel(i * quarter + x, y, view.GetPixel(x, y));
                    Destroy(view);
                }
                camera.transform.rotation = rotation;
            }
            panorama.Apply();
            if (PanoThumbnailImage != null)
                Destroy(PanoThumbnailImage);
            PanoThumbnailImage = panorama;
            onDone?.Invoke();
        }

        /// <summary>What the user sees now, as the space's thumbnail.</summary>
        public Texture2D TakeThumbnail()
        {
            var camera = Camera.main;
            return camera != null ? Render(camera, _thumbnailSize.x, _thumbnailSize.y) : null;
        }

        private static Texture2D Render(Camera camera, int width, int height)
        {
            var target = RenderTexture.GetTemporary(width, height, 24);
            var previousTarget = camera.targetTexture;
            var previousActive = RenderTexture.active;
            camera.targetTexture = target;
            camera.Render();
            camera.targetTexture = previousTarget;
            RenderTexture.active = target;
            var texture = new Texture2D(width, height, TextureFormat.RGB24, false);
            texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
            texture.Apply();
            RenderTexture.active = previousActive;
            RenderTexture.ReleaseTemporary(target);
            return texture;
        }
    }
}
