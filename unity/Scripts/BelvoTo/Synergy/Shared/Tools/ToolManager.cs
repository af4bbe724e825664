/*
 * Awake registers this instance as the static reference, and OnDestroy clears it only while it
 * still points here, so a newer instance stays registered. Both spawn methods place the tool the
 * spawn distance in front of the main camera, facing the camera's way. Without a main camera, the
 * tool goes to the origin with no rotation. In a network room the tool is created through
 * PhotonNetwork so the others in the room get it too. Otherwise the prefab is loaded from
 * Resources; a missing prefab is logged and null is returned.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

namespace BelvoTo.Synergy.Shared.Tools
{
    /// <summary>
    /// Hands out the drawing tools: a pen (in the colours the menu offers) or an eraser, taken
    /// from the resources and shared with the session when in one.
    /// </summary>
    public class ToolManager : MonoBehaviour
    {
        public static ToolManager StaticReference { get; private set; }

        [SerializeField, Tooltip("Resource path of the pen prefab.")] private string _penResource = "Brush";
        [SerializeField, Tooltip("Resource path of the eraser prefab.")] private string _eraserResource = "Eraser";
        [SerializeField, Tooltip("How far in front of the user a new tool appears.")] private float _spawnDistance = 0.5f;

        [SerializeField]
        private List<Color> _penColors = new List<Color> { Color.black, Color.red, Color.green, Color.blue, Color.white };

        public List<Color> PenColors => _penColors;

        private void Awake()
        {
            StaticReference = this;
        }

        private void OnDestroy()
        {
            if (StaticReference == this)
            {
                StaticReference = null;
            }
        }

        public GameObject SpawnDrawingPen()
        {
            return Spawn(_penResource);
        }

        public GameObject SpawnEraser()
        {
            return Spawn(_eraserResource);
        }

        private GameObject Spawn(string resource)
        {
            var camera = Camera.main;
            // Example: a camera at (0, 1.6, 0) facing +z with distance 0.5 gives (0, 1.6, 0.5).
            var position = camera != null ? camera.transform.position + camera.transform.forward * _spawnDistance : Vector3.zero;
            var rotation = camera != null ? camera.transform.rotation : Quaternion.identity;
            if (PhotonNetwork.InRoom)
            {
                // This path bypasses the null check below, so a bad resource path here is not
                // logged by this class.
                return PhotonNetwork.Instantiate(resource, position, rotation);
            }
            var prefab = Resources.Load<GameObject>(resource);
            if (prefab == null)
            {
                Debug.LogError($"[ToolManager] No tool prefab at {resource}");
                return null;
            }
            return Instantiate(prefab, position, rotation);
        }
    }
}
