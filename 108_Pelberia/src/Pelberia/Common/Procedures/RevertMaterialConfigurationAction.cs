using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Revert a material-configuration performed on some submesh of some renderer
    /// </summary>
    public class RevertMaterialConfigurationAction : RevertAction
    {
        private Renderer _renderer;
        private int _subMesh;
        private Material _material;
        private List<(string, Color)> _preservedColors = new List<(string, Color)>();
        private List<(string, Vector4)> _preservedVectors = new List<(string, Vector4)>();
        private List<(Vector2, System.Action<Material, Vector2>)> _preservedVector2Actions = new List<(Vector2, System.Action<Material, Vector2>)>();
        private List<(string, float)> _preservedFloats = new List<(string, float)>();
        private List<(string, int)> _preservedInts = new List<(string, int)>();
        private List<(string, bool)> _preservedKeywords = new List<(string, bool)>();
        private List<(string, string)> _preservedTags = new List<(string, string)>();
        private List<(string, bool)> _preservedShaderPass = new List<(string, bool)>();
        private List<int> _preservedQueues = new List<int>();

        /// <summary>
        /// Create a new Material Configuration revert action for a given renderer submesh index
        /// </summary>
        public RevertMaterialConfigurationAction(Renderer renderer, int subMesh)
        {
            // An out-of-range submesh or a null renderer leaves the action inert; Revert then
            // returns at once. Example: with 2 shared materials, only submesh 0 or 1 is accepted.
            if (renderer == null || subMesh < 0 || subMesh >= (renderer.sharedMaterials?.Length ?? 0))
            {
                _renderer = null;
                return;
            }
            _renderer = renderer;
            _subMesh = subMesh;
            // The Preserve methods read from this material, so they must be called before the
            // configuration changes it.
            _material = ImageController.GetMaterialsWithOldName(_renderer)[_subMesh];
        }

        public override void Revert(ProcedurePlayer player)
        {
            if (_renderer == null) return;

            // Revert material operations in REVERSE ORDER
            _material = ImageController.GetMaterialsWithOldName(_renderer)[_subMesh];
            // Each list is replayed newest first, so a property preserved twice ends on its
            // earliest value. Example: red, then green preserved, applies green and then red.
            ReverseAndClear(_preservedColors, (c) => _material.SetColor(c.Item1, c.Item2));
            ReverseAndClear(_preservedVectors, (c) => _material.SetVector(c.Item1, c.Item2));
            ReverseAndClear(_preservedVector2Actions, (c) => c.Item2(_material, c.Item1));
            ReverseAndClear(_preservedFloats, (c) => _material.SetFloat(c.Item1, c.Item2));
            // Ints are written back with SetFloat.
            ReverseAndClear(_preservedInts, (c) => _material.SetFloat(c.Item1, c.Item2));
            ReverseAndClear(_preservedKeywords, (c) =>
            {
                if (c.Item2) _material.EnableKeyword(c.Item1);
                else _material.DisableKeyword(c.Item1);
            });
            ReverseAndClear(_preservedTags, a => _material.SetOverrideTag(a.Item1, a.Item2));
            ReverseAndClear(_preservedShaderPass, s => _material.SetShaderPassEnabled(s.Item1, s.Item2));
            // Every list is emptied after replay, so a second Revert does nothing until values are
            // preserved again.
            ReverseAndClear(_preservedQueues, q => _material.renderQueue = q);
        }

        /// <summary>
        /// Reverse all the items in a given list and then call a void action on each one. Clear out list when
        /// all the reversals are over.
        /// </summary>
        private void ReverseAndClear<T>(List<T> list, System.Action<T> action)
        {
            list.Reverse();
            foreach (T item in list) action(item);
            list.Clear();
        }

        /// <summary>
        /// Preserve the current color value with a given shader using the given name
        /// </summary>
        public void PreserveColor(string name)
        {
            Color col = _material.GetColor(name);
            _preservedColors.Add((name, col));
        }

        /// <summary>
        /// Preserve the current vector, interpreted as a Vector4
        /// </summary>
        public void PreserveVector(string name)
        {
            Vector4 preservedValue = _material.GetVector(name);
            _preservedVectors.Add((name, preservedValue));
        }

        /// <summary>
        /// The caller supplies both the start value and the setter, so this entry needs no property
        /// name or material read.
        /// </summary>
        public void PreserveVector2Action(Vector2 startVal, System.Action<Material, Vector2> action)
        {
            _preservedVector2Actions.Add((startVal, action));
        }

        /// <summary>
        /// Preserve the current float value in the material
        /// </summary>
        public void PreserveFloat(string name)
        {
            float f = _material.GetFloat(name);
            _preservedFloats.Add((name, f));
        }

        /// <summary>
        /// Preserve the current int value in the material
        /// </summary>
        public void PreserveInt(string name)
        {
            int f = _material.GetInt(name);
            _preservedInts.Add((name, f));
        }

        /// <summary>
        /// Preserve the current state of a keyword on a given material
        /// </summary>
        public void PreserveKeyword(string name)
        {
            bool on = _material.IsKeywordEnabled(name);
            _preservedKeywords.Add((name, on));
        }

        /// <summary>
        /// Preserve a string tag with a givenn name on this material
        /// </summary>
        public void PreserveTag(string name)
        {
            // Passing true searches fallback shaders for the tag, so the value restored can come
            // from the shader chain rather than the material itself.
            string onState = _material.GetTag(name, true);
            _preservedTags.Add((name, onState));
        }

        /// <summary>
        /// Preserve the state of a shader pass on a given material
        /// </summary>
        public void PreserveShaderPass(string name)
        {
            bool enable = _material.GetShaderPassEnabled(name);
            _preservedShaderPass.Add((name, enable));
        }

        /// <summary>
        /// Preserve the render queue value of a material
        /// </summary>
        public void PreserveQueue()
        {
            _preservedQueues.Add(_material.renderQueue);
        }
    }
}
