/*
 * Hides its own object at start. OnClickBtn activates the listed objects, recolors the listed
 * images, clears the event system's selection and hides the object again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class iosClickToActivateBtn : MonoBehaviour
{
    [SerializeField] private List<GameObject> _activateElements;
    [SerializeField] private List<SimpleColorChanger> _colorChangeElements;

    void Start()
    {
        gameObject.SetActive(false);
    }

    private void OnClickBtn()
    {
        foreach(GameObject element  in _activateElements)
        {
            element.SetActive(true);
        }

        foreach(SimpleColorChanger element in _colorChangeElements)
        {
            // Null entries in the color list are skipped.
            if(element != null) element._imageToChange.color = element._color;
        }

        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);

        gameObject.SetActive(false);
    }
}
/// <summary>
/// Pairs an image with the color that OnClickBtn gives to it.
/// </summary>
[System.Serializable]
public class SimpleColorChanger
{
    public Image _imageToChange;
    public Color _color;
}
