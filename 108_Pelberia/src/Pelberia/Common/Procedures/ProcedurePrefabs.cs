/*
 * Holds prefab references, assigned in the inspector, for procedure UI: a move-to zone, media
 * viewers and a question window.
 */
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class ProcedurePrefabs : MonoBehaviour
    {
        public MoveToZone MoveToZonePrefab;
        public GameObject VideoViewerPrefab;
        public GameObject ImageViewerPrefab;
        public QuestionWindow QuestionWindowPrefab;
    }
}
