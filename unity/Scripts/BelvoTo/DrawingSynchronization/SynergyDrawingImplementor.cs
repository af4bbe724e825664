using UnityEngine;

namespace BelvoTo.DrawingSynchronization
{
    /// <summary>Draws a pen tip's strokes; with Allow3D off, only onto drawing surfaces.</summary>
    public class SynergyDrawingImplementor : MonoBehaviour
    {
        public bool Allow3D = true;
    }
}
