/*
 * Builds a dropdown of submesh indices for the Renderer on the object named by the parent
 * ImageConfigurationAction or MaterialConfigurationAction. The options are rebuilt on every
 * QuickUpdate from the number of shared materials. Each option is labelled as "index: material
 * name", with placeholder text when the renderer or material is missing.
 */
using System.Collections.Generic;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Dropdown to select between submeshes on a Renderer.
    /// </summary>
    public class DisplaySubmeshDropdown : DisplayGenericDropdown<int, int>
    {
        protected override async void RefreshOptions()
        {
            Renderer renderer = GetRenderer();

            List<int> newOptions = new List<int>();
            if (renderer != null)
            {
                // A null material array counts as zero, giving an empty list; a renderer with
                // three materials yields options 0, 1 and 2.
                int count = renderer.sharedMaterials?.Length ?? 0;
                for (int i = 0; i < count; ++i)
                {
                    newOptions.Add(i);
                }
            }

            // The label comes from GetNameForSubMesh, the stored value is the index itself, and no
            // custom equality is supplied.
            DoRefreshOptions(newOptions, 
                option => GetNameForSubMesh(option),
                option => option, 
                null);
        }

        public override void QuickUpdate()
        {
            // The options are rebuilt before the base update, so a change in material count is
            // picked up each time.
            RefreshOptions();
            base.QuickUpdate();
        }

        private string GetNameForSubMesh(int index)
        {
            Renderer renderer = GetRenderer();
            // For example, index 2 on a material named "Metal" gives "2: Metal". An index at or
            // beyond the material count, or with no renderer, gets the placeholder text after "2:
            // ".
            string str = index + ": ";
            if (renderer == null)
            {
                return str + "(no renderer)";
            }

            int count = renderer.sharedMaterials?.Length ?? 0;

            if (index >= count)
            {
                return str + "(No such material)";
            }

            // A material slot can hold null, which is labelled "(empty material)".
            Material mat = renderer.sharedMaterials[index];
            if (mat != null)
            {
                return str + mat.name;
            }

            return str + "(empty material)";
        }

        /// <summary>
        /// Gets the renderer on the target of the current action.
        /// </summary>
        private Renderer GetRenderer()
        {
            GameObject g = GetNamedTarget();
            return g?.GetComponent<Renderer>();
        }

        /// <summary>
        /// Gets the target of the current action, if the result action is of a type that has a target
        /// </summary>
        private GameObject GetNamedTarget()
        {
            // The target name is read from the parent value; any parent type other than the two
            // action types leaves name null.
            object parentValue = _tracker.Parent.Value;
            string name = null;
            
            if (parentValue is ImageConfigurationAction imageAction)
            {
                name = imageAction.Target;
            }
            else if (parentValue is MaterialConfigurationAction materialAction)
            {
                name = materialAction.Target;
            }

            return _player.ReferenceManager.GetGameObject(name, true);
        }
    }
}
