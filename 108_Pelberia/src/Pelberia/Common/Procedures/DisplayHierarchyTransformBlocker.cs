using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Serves as a marker class to identify GameObjects that should be excluded from displaying their transform in the content hierarchy.
    /// </summary>
    public class DisplayHierarchyTransformBlocker : MonoBehaviour
    {

    }
}
