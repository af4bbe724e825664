/*
 * Menu base that fades CanvasGroups in and out with DOTween over a shared background group,
 * keeping at most one group active. OpenCanvasGroup switches the active group, first fading out
 * the previous one. CloseMenu fades out the active group and then the background. Each group's
 * fades are serialized by its own SemaphoreSlim. The async methods finish when the tween's
 * OnComplete fires.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

namespace Pelberia.Common
{
    public class CanvasGroupMenu : MonoBehaviour
    {
        [Header("Base Canvas Groups")]
        [SerializeField] protected CanvasGroup _background;
        [SerializeField] protected CanvasGroup _rootMenuCanvasGroup;

        [Header("Settings")]
        [SerializeField] protected float _openMenuDuration = 0.1f;

        /// <summary>
        /// One semaphore per group, created on first lock with one slot, so only one fade runs at a
        /// time per group.
        /// </summary>
        private Dictionary<CanvasGroup, SemaphoreSlim> _locks = new Dictionary<CanvasGroup, SemaphoreSlim>();

        /// <summary>
        /// Non-null means the menu is open: OpenMenu ignores calls while it is set, and CloseMenu
        /// ignores calls while it is null.
        /// </summary>
        private CanvasGroup _activeCanvas;

        /// <summary>
        /// The root-group open is not awaited, so OpenMenu returns before the fade ends.
        /// _activeCanvas is set synchronously at the start of OpenCanvasGroup, so a second OpenMenu
        /// call is ignored.
        /// </summary>
        public virtual void OpenMenu(bool immediately = false)
        {
            if (_activeCanvas != null)
                return;

            if (immediately)
            {
                _background.alpha = 1;
            }
            else
            {
                DOTween.To(() => _background.alpha, (alpha) => _background.alpha = alpha, 1, _openMenuDuration);
            }

            _background.interactable = true;
            _background.blocksRaycasts = true;

            OpenCanvasGroup(_rootMenuCanvasGroup, immediately);
        }

        /// <summary>
        /// _activeCanvas is cleared only after both fades, so OpenMenu stays blocked until the
        /// close has fully finished.
        /// </summary>
        public virtual async Task CloseMenu(bool immediately = false)
        {
            if (_activeCanvas == null)
                return;

            await CloseCanvasGroup(_activeCanvas, immediately);
            // The background stops blocking input before its own fade-out starts.
            _background.blocksRaycasts = false;

            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            if (immediately)
            {
                _background.alpha = 0;
                tcs.SetResult(true);
            }
            else
            {
                DOTween.To(() => _background.alpha, (alpha) => _background.alpha = alpha, 0, _openMenuDuration).OnComplete(() => { tcs.SetResult(true); });
            }

            await tcs.Task;
            _activeCanvas = null;
        }

        /// <summary>
        /// Both closes are instant and not awaited. The background keeps its GameObject active,
        /// while the root group's GameObject is disabled.
        /// </summary>
        protected virtual void CloseAllCanvasGroups()
        {
            CloseCanvasGroup(_background, true, false);
            CloseCanvasGroup(_rootMenuCanvasGroup, true);
        }

        protected virtual async Task OpenCanvasGroup(CanvasGroup group, bool instantly = false)
        {
            // The new group is set before any await, so CloseCanvasGroup on the old group sees it
            // as the active one, and reopening the current group returns early.
            CanvasGroup oldActiveCanvas = _activeCanvas;
            _activeCanvas = group;

            if (oldActiveCanvas != null)
            {
                if (oldActiveCanvas == group)
                    return;

                await CloseCanvasGroup(oldActiveCanvas, instantly);
            }

            await Lock(group);

            try
            {
                TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
                group.gameObject.SetActive(true);
                group.blocksRaycasts = true;
                group.interactable = true;
                // A duration of 0 when instantly is set. Awaiting tcs waits for OnComplete in both
                // cases.
                DOTween.To(() => group.alpha, (alpha) => group.alpha = alpha, 1, instantly ? 0 : _openMenuDuration).OnComplete(() => { tcs.SetResult(true); });

                await tcs.Task;
            }
            finally
            {
                Unlock(group);
            }
        }

        protected virtual async Task CloseCanvasGroup(CanvasGroup group, bool instantly = false, bool disableGameObject = true)
        {
            await Lock(group);

            try
            {
                // Captured before the fade. The GameObject is disabled only if no other group
                // became active during the fade; otherwise it stays enabled at alpha 0.
                CanvasGroup oldActiveCanvas = _activeCanvas;
                group.blocksRaycasts = false;
                group.interactable = false;
                TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
                DOTween.To(() => group.alpha, (alpha) => group.alpha = alpha, 0, instantly ? 0 : _openMenuDuration).OnComplete(() =>
                {
                    if (oldActiveCanvas == _activeCanvas)
                    {
                        if (disableGameObject)
                        {
                            group.gameObject.SetActive(false);
                        }
                    }

                    tcs.SetResult(true);
                });

                await tcs.Task;
            }
            finally
            {
                Unlock(group);
            }
        }

        private async Task Lock(CanvasGroup group)
        {
            if (!_locks.ContainsKey(group))
                _locks.Add(group, new SemaphoreSlim(1, 1));

            // Waits at most 5000 ms for the group's semaphore.
            await _locks[group].WaitAsync(5000);
        }

        private void Unlock(CanvasGroup group)
        {
            if (_locks.ContainsKey(group))
                _locks[group].Release();
        }
    }
}
