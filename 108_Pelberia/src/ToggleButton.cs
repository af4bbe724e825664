/*
 * Makes any Image-backed object act as a checkable toggle. Each click flips its state, which
 * recolors the image, shows or hides the selected icon and raises CheckedChanged. In Start, the
 * button captures the image's original color and registers with its group if one is assigned.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ToggleButton : MonoBehaviour, IPointerClickHandler
{
    [Serializable]
    public class ToggleEvent : UnityEngine.Events.UnityEvent<ToggleButton> { }

    private Image _image;
    private Color _originalColor;
    private bool _checked = false;
    /// <summary>
    /// The setter does nothing when given the current value, so the visual update and event fire
    /// only on real changes.
    /// </summary>
    public bool Checked
    {
        get => _checked;
        set
        {
            if (_checked != value)
            {
                _checked = value;
                UpdateVisual();
                CheckedChanged.Invoke(this);
            }
        }
    }

    [SerializeField]
    private Color _checkedColor;
    [SerializeField]
    public ToggleButtonGroup _toggleGroup = default;
    [SerializeField]
    public GameObject _selectedIcon;

    public ToggleEvent CheckedChanged = new ToggleEvent();

    private void Start()
    {
        _image = GetComponent<Image>();
        // Stored so that unchecking restores the image's starting color.
        _originalColor = _image.color;
        if (_toggleGroup != null)
        {
            _toggleGroup.RegisterToggle(this);
        }
        UpdateVisual();
    }

    private void UpdateVisual()
    {
        _image.color = Checked ? _checkedColor : _originalColor;
        // Expects _selectedIcon to be assigned, since it is toggled together with the color.
        _selectedIcon.SetActive(Checked);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Flips through the property so the visual update and event run.
        Checked = !Checked;
    }
}
