using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Serves as a marker class to identify elements parents that should be excluded from hierarchy.
    /// </summary>
    public class ElementsParent : MonoBehaviour
    {

    }
}
