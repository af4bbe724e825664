using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Puts images on a renderer: an image content's quad (sized to the image's aspect) or a
    /// sub-mesh an image action shows an image on. It keeps the renderer's own materials to give
    /// them back.
    /// </summary>
    public class ImageController : MonoBehaviour
    {
        private const string InstanceSuffix = " (Instance)";

        private Renderer _renderer;
        private Material[] _originalMaterials;
        private Vector3 _baseScale = Vector3.one;

        private Renderer Renderer => _renderer != null ? _renderer : _renderer = GetComponentInChildren<Renderer>(true);

        /// <summary>The controller of an object an image action targets, made ready to change its materials.</summary>
        public static ImageController Setup(GameObject rendererHolder, ImageConfigurationAction configuration, ProcedurePlayer player, bool resetFirst)
        {
            var controller = rendererHolder.GetComponent<ImageController>() ?? rendererHolder.AddComponent<ImageController>();
            controller.RememberOriginal();
            if (resetFirst)
            {
                controller.ResetToOldMaterial(configuration?.Target, configuration?.SubMesh ?? 0);
            }
            return controller;
        }

        /// <summary>An image content instance shows the image its prefab loaded, at the instance's scale.</summary>
        public void Setup(ContentInstance instance, ImageController prefabController)
        {
            if (prefabController != null && prefabController != this && prefabController.Renderer != null && Renderer != null)
            {
                Renderer.sharedMaterials = prefabController.Renderer.sharedMaterials;
                _baseScale = prefabController._baseScale;
            }
            RememberOriginal();
            UpdateVertexScale(Renderer?.sharedMaterial?.mainTexture as Texture2D);
        }

        private void RememberOriginal()
        {
            if (_originalMaterials == null && Renderer != null)
            {
                _originalMaterials = Renderer.sharedMaterials;
            }
        }

        /// <summary>The renderer's materials (its own copies), named as the originals are.</summary>
        public static Material[] GetMaterialsWithOldName(Renderer renderer)
        {
            if (renderer == null)
            {
                return null;
            }
            var materials = renderer.materials;
            foreach (var material in materials)
            {
                if (material != null && material.name.EndsWith(InstanceSuffix))
                {
                    material.name = material.name.Substring(0, material.name.Length - InstanceSuffix.Length);
                }
            }
            return materials;
        }

        /// <summary>A copy of the sub-mesh's material to put a texture on, set on the renderer; null without one.</summary>
        public Material PrepareMaterialForTexture(int subMesh)
        {
            RememberOriginal();
            var materials = GetMaterialsWithOldName(Renderer);
            if (materials == null || subMesh < 0 || subMesh >= materials.Length)
            {
                return null;
            }
            var original = materials[subMesh];
            var material = new Material(original) { name = original.name };
            materials[subMesh] = material;
            Renderer.materials = materials;
            return original;
        }

        public void SetTexture(int subMesh, Texture2D texture, bool keepScale)
        {
            var materials = Renderer?.materials;
            if (materials == null || subMesh < 0 || subMesh >= materials.Length)
            {
                return;
            }
            materials[subMesh].mainTexture = texture;
            Renderer.materials = materials;
            if (!keepScale)
            {
                UpdateVertexScale(texture);
            }
        }

        /// <summary>Gives the sub-mesh its own material back.</summary>
        public void ResetToOldMaterial(string targetName, int subMesh)
        {
            if (_originalMaterials == null || Renderer == null || subMesh < 0 || subMesh >= _originalMaterials.Length)
            {
                return;
            }
            var materials = Renderer.materials;
            materials[subMesh] = _originalMaterials[subMesh];
            Renderer.materials = materials;
            UpdateVertexScale(_originalMaterials[subMesh]?.mainTexture as Texture2D);
        }

        /// <summary>Stretches the image's quad to the texture's aspect (its width over its height); without a texture it keeps its size.</summary>
        public void UpdateVertexScale(Texture2D texture)
        {
            if (texture == null || texture.height == 0 || GetComponent<MeshFilter>() == null)
            {
                return;
            }
            var aspect = (float)texture.width / texture.height;
            transform.localScale = new Vector3(_baseScale.x * aspect, _baseScale.y, _baseScale.z);
        }
    }
}
