using UnityEngine;

namespace BelvoTo.DrawingSynchronization
{
    /// <summary>Marks a pen's tip: the point its strokes are drawn from.</summary>
    public class DrawingPenTip : MonoBehaviour
    {
        public Vector3 TipPosition => transform.position;
    }
}
