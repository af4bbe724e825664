using UnityEngine;

public class ToolbeltBtnFollow : MonoBehaviour
{
    [SerializeField] private float _heightOffset = -2f;
    [SerializeField] private float _distanceFromCamera = 2f;
    Transform _cameraTransform;

    void Start()
    {
        _cameraTransform = Camera.main.transform;
    }

    void Update()
    {
        if (_cameraTransform == null) return;

        // Remove vertical component from camera's forward
        Vector3 forward = new Vector3(_cameraTransform.forward.x, 0, _cameraTransform.forward.z).normalized;

        // Position this button at a fixed horizontal distance in front of the camera
        Vector3 targetPosition = _cameraTransform.position + forward * _distanceFromCamera;

        // Keep this object at a fixed height relative to the camera
        targetPosition.y = _cameraTransform.position.y + _heightOffset;

        transform.position = targetPosition;

        // Rotate to face away from the camera
        Vector3 lookDir = transform.position - _cameraTransform.position;
        // The look direction includes the vertical offset, so the button tilts to face away from
        // the camera along that line.
        transform.rotation = Quaternion.LookRotation(lookDir, Vector3.up);
    }
}
