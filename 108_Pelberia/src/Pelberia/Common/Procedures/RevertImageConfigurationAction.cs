/*
 * Records the material on one renderer submesh, plus its main texture when no texture name is set,
 * then puts them back on revert and refreshes any ImageController scaling.
 */
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Revert an image configuration applied to some submesh of a renderer
    /// </summary>
    public class RevertImageConfigurationAction : RevertAction
    {
        private MaterialState _materialState;
        private string _textureName;
        private Material _oldMaterial;
        private Texture _oldTexture;

        public RevertImageConfigurationAction(MaterialState materialState, Material oldMaterial)
        {
            _materialState = materialState;
            _oldMaterial = oldMaterial;
            _textureName = materialState.TextureName;
            // Without a texture name the old main texture is kept for re-applying to the old
            // material; otherwise _oldTexture stays null.
            if(string.IsNullOrEmpty(_textureName)) _oldTexture = oldMaterial.mainTexture;
        }

        public override void Revert(ProcedurePlayer player)
        {
            _materialState.TextureName = _textureName;
            Renderer renderer = _materialState.RendererHolder.GetComponent<Renderer>();
            // Renderer.materials returns an array copy, so the slot is changed in that copy and
            // the array assigned back.
            Material[] materials = renderer.materials;
            if (_oldTexture != null) _oldMaterial.mainTexture = _oldTexture;
            materials[_materialState.SubmeshIndex] = _oldMaterial;
            renderer.materials = materials;
            ImageController imgCon = renderer.GetComponent<ImageController>();
            if (imgCon != null)
            {
                imgCon.UpdateVertexScale(_oldTexture as Texture2D);
            }
        }
    }
}
