/*
 * Shows ColliderDescription values as a foldable panel, accepting exactly that type once the base
 * checks pass.
 */
using System;
using System.Collections.Generic;
using Common.CVI;
using UnityEngine;
using UnityEngine.UI;
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
    public class DisplayColliderDescription : DisplayFoldable
    {
        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            if (!base.IsTypeSupported(type, parentPrefix))
            {
                return false;
            }

            return type == typeof(ColliderDescription);
        }
    }
}
