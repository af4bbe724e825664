/*
 * Scales this UI element so its size follows the parent CanvasScaler's reference width. The scaler
 * is fetched in Awake, and the scale is applied once in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasCounterUtility : MonoBehaviour
{
    [SerializeField] private Vector2 _referenceResolution = new Vector2(3840, 2160);
    private CanvasScaler _canvasScaler;
    
    private void Awake()
    {
        _canvasScaler = GetComponentInParent<CanvasScaler>();
    }
    
    private void Start()
    {
        RectTransform rectTransform = transform as RectTransform;
        if(rectTransform == null)
            return;
        
        // The ratio of the two reference widths becomes a uniform scale. For example, a scaler
        // reference of 1920 against the default 3840 gives 0.5.
        float scale = _canvasScaler.referenceResolution.x / _referenceResolution.x;
        rectTransform.localScale = Vector3.one * scale;
    }
}
