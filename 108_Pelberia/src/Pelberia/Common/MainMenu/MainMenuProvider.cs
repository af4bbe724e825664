/*
 * An empty MonoBehaviour component with no members of its own.
 */
using UnityEngine;
using BelvoTo.XRCore;

namespace Pelberia.Common.MainMenu
{
    public class MainMenuProvider : MonoBehaviour
    {
    }
}
