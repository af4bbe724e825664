/*
 * Animates loading dots while enabled: OnEnable starts a coroutine that every _waitCount seconds
 * shows one more dot from the front of _dots, and OnDisable stops it. _dotProgress is not reset on
 * enable, so a restarted animation continues from the step it had reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.UISystem
{
    public class DotLoader : MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> _dots = new List<GameObject>();

        [SerializeField]
        private float _waitCount;
    
        private bool _runAnim;
    
        private int _dotCount;
        private int _dotProgress;
        private Coroutine animRoutine;

        private void OnEnable()
        {
            _runAnim = true;
            animRoutine = StartCoroutine(AnimateRoutine());
        }

        private void OnDisable()
        {
            _runAnim = false;
            StopCoroutine(animRoutine);
        }

        private IEnumerator AnimateRoutine()
        {
            _dotCount = _dots.Count;
            DisableAllDots();
            while (_runAnim)
            {
                _dotProgress++;
                EnableUntil(_dotProgress);
                // With 3 dots, steps 1 to 3 show one to three dots; at step 4 nothing new is
                // shown, then all are hidden and counting restarts, giving one blank interval.
                if (_dotProgress > _dotCount)
                {
                    _dotProgress = 0;
                    DisableAllDots();
                }
                yield return new WaitForSeconds(_waitCount);
            }
        }

        private void DisableAllDots()
        {
            foreach (var dot in _dots)
                dot.SetActive(false);
        }

        private void EnableUntil(int count)
        {
            // A count above the number of dots shows nothing, which makes the reset step blank.
            if (_dots.Count >= count)
                for (var i = 0; i < count; i++)
                    _dots[i].SetActive(true);
        }
    }
}
