/*
 * Holds a serialized list of DisplayBase prefabs set in the Unity inspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.JsonEditor
{
    public class DisplayTypeListHolder : MonoBehaviour
    {
        [SerializeField]
        public List<DisplayBase> Prefabs = new List<DisplayBase>();
    }
}
