/*
 * Editor tool for authoring where a hand holds an object. Grab points are child GameObjects placed
 * around the active object, and selecting one shows the left or right hand model posed at it. Each
 * point's pose is stored as GrabPointData relative to ActiveObject through the inverse pair
 * GetGrabPointData and GetGrabPointTransform, so SetActiveObject must be called before points are
 * created or read. Grab points can be copied to the clipboard as JSON and rebuilt from it.
 * HandEmulatorGrabPoint calls back into this class on selection and removal, keeping the two side
 * lists and the visible hand in step.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Pelberia.Common.Multiplayer.Avatars;
using Pelberia.Common.Procedures;
using Pelberia.Common.Procedures.HandEmulation;
using UnityEngine;
using BelvoTo.UnityUtil;

namespace Pelberia.Common.Procedures.HandEmulation
{
    public class HandEmulator : MonoBehaviour
    {
        [SerializeField] private HandEmulatorHandController _rightHandController;
        [SerializeField] private HandEmulatorHandController _leftHandController;

        private HandEmulatorGrabPoint _activeHandEmulatorGrabPoint;
        private HandEmulatorHandController _activeController;
        private ISelectionListener _selectionListener;
        private Transform _activeObject;
        private List<HandEmulatorGrabPoint> _rightGrabPoints = new List<HandEmulatorGrabPoint>();
        private List<HandEmulatorGrabPoint> _leftGrabPoints = new List<HandEmulatorGrabPoint>();
        /// <summary>
        /// When true, stored positions are in the object's scaled space, so points follow the
        /// object when it is resized. SetupGrabPoints sets this flag, and ConvertJsonToGrabPoints
        /// always turns it on.
        /// </summary>
        private bool _scaleGrabPointPositionsWithObject = true;

        public Transform ActiveObject => _activeObject;

        /// <summary>
        /// Checked once in Init; when false, the hand models are hidden and moved out of this
        /// hierarchy.
        /// </summary>
        public bool InNewEditorMode = false;

        private bool _initRun = false;

        private void Start()
        {
            Init();
        }

        /// <summary>
        /// Guarded by _initRun so it runs once, whether Start or an earlier SetupGrabPoints call
        /// reaches it first. Outside the new editor mode, both hands are hidden, detached to the
        /// scene root and flagged HideAndDontSave, which keeps them out of the hierarchy view and
        /// out of saved scenes.
        /// </summary>
        private void Init()
        {
            if (_initRun)
            {
                return;
            }

            _initRun = true;

            if (!InNewEditorMode)
            {
                _rightHandController.gameObject.SetActive(false);
                _leftHandController.gameObject.SetActive(false);

                _rightHandController.transform.SetParent(null);
                _leftHandController.transform.SetParent(null);

                _rightHandController.gameObject.hideFlags = HideFlags.HideAndDontSave;
                _leftHandController.gameObject.hideFlags = HideFlags.HideAndDontSave;
            }
        }

        private void OnDestroy()
        {
            // The hands are destroyed explicitly because, once Init detaches them, they are no
            // longer children that would be destroyed with this object.
            Destroy(_rightHandController.gameObject);
            Destroy(_leftHandController.gameObject);
            _selectionListener?.Teardown();
        }

        public void AddLeftGrabPoint()
        {
            SetupGrabPoint(false);
        }

        public void AddRightGrabPoint()
        {
            SetupGrabPoint(true);
        }

        /// <summary>
        /// Reads the clipboard and adds the outer braces that ConvertGrabPointsToJson strips, if
        /// they are missing. For example, `"RightGrabPoints": [...]` becomes `{\n"RightGrabPoints":
        /// [...]\n}`. It then rebuilds all grab points with scaling on. Any exception is caught and
        /// only logged. A parse failure leaves existing points in place, since clearing happens
        /// inside SetupGrabPoints after parsing.
        /// </summary>
        public void ConvertJsonToGrabPoints()
        {
            string copyBuffer = GUIUtility.systemCopyBuffer;

            try
            {
                if (copyBuffer.Length > 0)
                {
                    if (copyBuffer[0] != '{')
                    {
                        copyBuffer = "{\n" + copyBuffer;
                    }

                    if (copyBuffer.Last() != '}')
                    {
                        copyBuffer += "\n}";
                    }
                }

                var procedureHandEmulatorContainer = JsonHelper.FromJson<ProcedureHandEmulatorContainer>(copyBuffer);
                SetupGrabPoints(procedureHandEmulatorContainer.RightGrabPoints, procedureHandEmulatorContainer.LeftGrabPoints, true);
            }
            catch
            {
                Debug.LogError("[HandEmulator] Failed to convert json code. Please double check your code and try again.");
            }
        }

        public void ConvertGrabPointsToJson()
        {
            (List<GrabPointData> rightGrabPoints, List<GrabPointData> leftGrabPoints) = GetGrabPoints();

            // A side with no points leaves its list null, and NullValueHandling.Include writes
            // that list out as null.
            var container = new ProcedureHandEmulatorContainer();

            if (rightGrabPoints.Count > 0)
                container.RightGrabPoints = rightGrabPoints;

            if (leftGrabPoints.Count > 0)
                container.LeftGrabPoints = leftGrabPoints;


            string jsonString = JsonHelper.ToJson(container, true, TypeNameHandling.Auto, NullValueHandling.Include);

            // Removes the first and last characters, meant to be the object's braces, so the text
            // can be pasted as members into a larger JSON object.
            if (!string.IsNullOrEmpty(jsonString))
            {
                jsonString = jsonString.Remove(0, 1);
                jsonString = jsonString.Remove(jsonString.Length - 1);
            }


            GUIUtility.systemCopyBuffer = jsonString;

            Debug.Log("[HandEmulator] Grab points converted to json and copied to clipboard.");
        }

        /// <summary>
        /// Converts each point to data relative to ActiveObject, keeping list order, with the right
        /// list first in the tuple.
        /// </summary>
        public (List<GrabPointData>, List<GrabPointData>) GetGrabPoints()
        {
            List<GrabPointData> rightGrabPoints = new List<GrabPointData>();
            foreach (HandEmulatorGrabPoint rightGrabPoint in _rightGrabPoints)
            {
                rightGrabPoints.Add(GetGrabPointData(rightGrabPoint));
            }

            List<GrabPointData> leftGrabPoints = new List<GrabPointData>();
            foreach (HandEmulatorGrabPoint leftGrabPoint in _leftGrabPoints)
            {
                leftGrabPoints.Add(GetGrabPointData(leftGrabPoint));
            }

            return (rightGrabPoints, leftGrabPoints);
        }

        public void SetActiveObject(Transform activeObject)
        {
            _activeObject = activeObject;
        }

        /// <summary>
        /// The scale flag is set before any point is built, because SetupGrabPointData positions
        /// each point through GetGrabPointTransform, which reads it. Existing points are cleared,
        /// and new ones are created without being selected. The container lists can be null when
        /// read from JSON that had no points for a side.
        /// </summary>
        public void SetupGrabPoints(List<GrabPointData> rightGrabPoints, List<GrabPointData> leftGrabPoints, bool scaleGrabPointPositionsWithObject)
        {
            _scaleGrabPointPositionsWithObject = scaleGrabPointPositionsWithObject;
            Init();
            ClearGrabPoints();

            if (rightGrabPoints.HasContent())
            {
                foreach (GrabPointData rightGrabPoint in rightGrabPoints)
                {
                    HandEmulatorGrabPoint newGrabPoint = SetupGrabPoint(true, false);
                    newGrabPoint.SetupGrabPointData(rightGrabPoint);
                }
            }

            if (leftGrabPoints.HasContent())
            {
                foreach (GrabPointData leftGrabPoint in leftGrabPoints)
                {
                    HandEmulatorGrabPoint newGrabPoint = SetupGrabPoint(false, false);
                    newGrabPoint.SetupGrabPointData(leftGrabPoint);
                }
            }
        }

        /// <summary>
        /// Creates a child GameObject named "Right Grab Point" or "Left Grab Point", keeping local
        /// coordinates. It wires the point with a selection callback and a removal callback,
        /// optionally selects it, and records it in that side's list. The removal callback runs
        /// from the point's OnDestroy. It drops the point from the list, hides that side's hand and
        /// resets the hand's parent reference to this transform.
        /// </summary>
        public HandEmulatorGrabPoint SetupGrabPoint(bool right, bool selectGrabPoint = true)
        {
            GameObject handControllerGameObject = new GameObject((right ? "Right" : "Left") + " Grab Point");
            handControllerGameObject.transform.SetParent(transform, false);
            HandEmulatorGrabPoint grabPoint = handControllerGameObject.AddComponent<HandEmulatorGrabPoint>();
            grabPoint.SetupGrabPoint(this, _selectionListener, right, () => OnGrabPointSelected(grabPoint, right), () =>
            {
                if (right)
                {
                    _rightGrabPoints.Remove(grabPoint);
                    _rightHandController.GrabPointParent = transform;
                    _rightHandController.gameObject.SetActive(false);
                }
                else
                {
                    _leftGrabPoints.Remove(grabPoint);
                    _leftHandController.GrabPointParent = transform;
                    _leftHandController.gameObject.SetActive(false);
                }
            });

            if (selectGrabPoint)
                _selectionListener.SelectObject(grabPoint.gameObject);
            
            if (right)
                _rightGrabPoints.Add(grabPoint);
            else
                _leftGrabPoints.Add(grabPoint);

            return grabPoint;
        }

        /// <summary>
        /// Inverse of GetGrabPointData. The rotation is the object's rotation times the inverse of
        /// the stored euler rotation. The position steps back from the object by the stored offset
        /// in that rotation, scaled by lossyScale when enabled. Example: an object at the origin
        /// with no rotation and scale 2, with data position (0, 0, 0.1) and zero rotation, gives
        /// the hand identity rotation at (0, 0, -0.2).
        /// </summary>
        public (Vector3 position, Quaternion rotation) GetGrabPointTransform(Vector3 position, Vector3 rotation)
        {
            Quaternion grabPointRotation = _activeObject.rotation * Quaternion.Inverse(Quaternion.Euler(rotation));
            Vector3 worldPosition = _activeObject.position - (grabPointRotation * Vector3.Scale(position, _scaleGrabPointPositionsWithObject ? _activeObject.lossyScale : Vector3.one));
            return (worldPosition, grabPointRotation);
        }

        public GrabPointData GetGrabPointData(HandEmulatorGrabPoint handEmulatorGrabPoint)
        {
            // Offset from hand to object in the hand's local frame. With scaling on, it is divided
            // by lossyScale, so a round trip through GetGrabPointTransform restores it.
            Vector3 pos = Quaternion.Inverse(handEmulatorGrabPoint.transform.rotation) * (_activeObject.position - handEmulatorGrabPoint.transform.position);
            Vector3 scale = _scaleGrabPointPositionsWithObject ? _activeObject.lossyScale : Vector3.one;
            pos = new Vector3(pos.x / scale.x, pos.y / scale.y, pos.z / scale.z);
            // Rotation of the object as seen from the hand; GetGrabPointTransform inverts it back
            // to the hand's world rotation.
            Vector3 rot = ((Quaternion.Inverse(handEmulatorGrabPoint.transform.rotation) * _activeObject.rotation).eulerAngles);
            
            return new GrabPointData
            {
                Position = pos,
                Rotation = rot,
                HandPoseType = handEmulatorGrabPoint.HandPose,
                MirrorToOtherHand = handEmulatorGrabPoint.MirrorToOtherHand
            };
        }

        /// <summary>
        /// Shows one hand in a pose without any grab point. Both hands are hidden first, so only
        /// one is active after this call.
        /// </summary>
        public void ShowGrabPointDirect(HandPose handPose, bool right)
        {
            _rightHandController.gameObject.SetActive(false);
            _leftHandController.gameObject.SetActive(false);

            _activeController = right ? _rightHandController : _leftHandController;
            _activeController.gameObject.SetActive(true);
            _activeController.SetHandPose(handPose, true);
        }

        /// <summary>
        /// Acts on the controller last chosen by ShowGrabPointDirect or by a grab point selection.
        /// </summary>
        public void UpdateHandPose(HandPose handPose)
        {
            _activeController.SetHandPose(handPose, true);
        }

        /// <summary>
        /// Hides both hands, records the point as the chosen hand's parent and passes the
        /// controller to the point, whose LateUpdate keeps the hand on it.
        /// </summary>
        private void OnGrabPointSelected(HandEmulatorGrabPoint handEmulatorGrabPoint, bool right)
        {
            _rightHandController.gameObject.SetActive(false);
            _leftHandController.gameObject.SetActive(false);

            _activeHandEmulatorGrabPoint = handEmulatorGrabPoint;
            _activeController = right ? _rightHandController : _leftHandController;
            _activeController.GrabPointParent = _activeHandEmulatorGrabPoint.transform;
            _activeController.gameObject.SetActive(true);

            _activeHandEmulatorGrabPoint.SetHandController(_activeController);
        }

        /// <summary>
        /// Destroy is deferred until the end of the frame, so the lists are cleared here directly.
        /// When the points' removal callbacks run later, they find nothing to remove.
        /// </summary>
        private void ClearGrabPoints()
        {
            foreach (HandEmulatorGrabPoint handEmulatorGrabPoint in _rightGrabPoints)
            {
                Destroy(handEmulatorGrabPoint.gameObject);
            }

            _rightGrabPoints.Clear();

            foreach (HandEmulatorGrabPoint handEmulatorGrabPoint in _leftGrabPoints)
            {
                Destroy(handEmulatorGrabPoint.gameObject);
            }

            _leftGrabPoints.Clear();
        }
    }

    /// <summary>
    /// Shape of the clipboard JSON; either list can be null.
    /// </summary>
    public class ProcedureHandEmulatorContainer
    {
        public List<GrabPointData> RightGrabPoints;
        public List<GrabPointData> LeftGrabPoints;
    }
}
