/*
 * Enlarges a target transform evenly while the pointer is over this object, and restores its size
 * on exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PopuoutOnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private float _popoutValue = 0.5f;
    [SerializeField] private Transform _popOutElement;

    private float _originalSize;
    private float _popuotSize;

    private void Start()
    {
        // Only the x scale is stored, and both pointer handlers apply it to all three axes.
        _originalSize = _popOutElement.localScale.x;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The growth is added, not multiplied: an original scale of 1 with a popout of 0.5 gives
        // 1.5.
        _popuotSize = _originalSize + _popoutValue;
        _popOutElement.localScale = Vector3.one * _popuotSize; 
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _popOutElement.localScale = Vector3.one * _originalSize;
    }
}
