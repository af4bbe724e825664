/*
 * Moves a UI element up and down around its starting anchored position in an endless eased
 * ping-pong, as a scan-line effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScanLineAnimator : MonoBehaviour
{
    [Header("Scan Movement")]
    [SerializeField] private float scanDistance = 150f;
    /// <summary>
    /// Time for one sweep in one direction, so a full up-and-down cycle takes twice this value.
    /// </summary>
    [SerializeField] private float secondsPerPass = 1.5f;
    [SerializeField] private bool useUnscaledTime = true;

    [Header("Smoothing")]
    [SerializeField] private AnimationCurve movementCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    private RectTransform _rectTransform;
    /// <summary>
    /// Captured once in Awake; every frame sets the position from this value, so other changes to
    /// the position get overwritten.
    /// </summary>
    private Vector2 _startAnchoredPosition;
    private float _time;

    void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        _startAnchoredPosition = _rectTransform.anchoredPosition;
    }

    void Update()
    {
        // Unscaled time keeps the scan moving while Time.timeScale is zero.
        float deltaTime = useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        // The time keeps growing and PingPong folds it back into 0..1: a _time of 2.25 with 1.5
        // seconds per pass gives 1.5, which becomes 0.5.
        _time += deltaTime;

        // Normalized ping-pong: 0 → 1 → 0 → 1 ...
        float normalizedTime = Mathf.PingPong(_time / secondsPerPass, 1f);

        // Apply easing curve to make the motion smoother
        float easedTime = movementCurve.Evaluate(normalizedTime);

        // Map 0 → +distance/2, 1 → -distance/2
        float offsetY = Mathf.Lerp(scanDistance / 2f, -scanDistance / 2f, easedTime);

        // Apply offset
        _rectTransform.anchoredPosition = new Vector2(_startAnchoredPosition.x, _startAnchoredPosition.y + offsetY);
    }
}
