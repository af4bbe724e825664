/*
 * Mirrors a RectTransform horizontally back and forth, holding each pose for _interval seconds.
 */
using System;
using UnityEngine;

public class WiggleAnimImage : MonoBehaviour
{
    [SerializeField] private RectTransform _animatedObject;
    [SerializeField] public float _interval = 0.3f;
    
    private void Update()
    {
        // Real time ignores Time.timeScale, and one full cycle spans two intervals.
        double sec = Time.realtimeSinceStartupAsDouble / (_interval * 2f);
        double c = sec - Math.Floor(sec);
        if (c < 0.5)
        {
            _animatedObject.localScale = Vector3.one;
        }
        else
        {
            _animatedObject.localScale = new Vector3(-1f, 1f,1f);
        }
    }
}
