/*
 * Empty component with no members, usable only as a marker.
 */
using TMPro;
using UnityEngine;

namespace Pelberia.Common.UI
{
    public class IgnoreCasing : MonoBehaviour
    {
    }
}
