using Pelberia.Common.Procedures;
using Synergy.StateManager;
using UnityEngine;
using UnityEngine.UI;

public class ProcedureDropdownGoToIndex : MonoBehaviour
{
    private ScrollRect _scrollRect;
    private ProcedureUI _procedureUI;
    private ProcedureManagerState _managerState;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    async void Start()
    {
        _scrollRect = GetComponent<ScrollRect>();
        _procedureUI = GetComponentInParent<ProcedureUI>(true);
        ScrollToIndex(_procedureUI.CurrentStepIndex);

        _managerState = await SynergyStateManager.GetSingletonAsync<ProcedureManagerState>(this);

        // Removes this dropdown when the procedure enters edit mode outside test play.
        SynergyStateManager.Subscribe<ProcedureDropdownGoToIndex>(
            this, OnProcedureModeChange,
            _managerState.ProcedureMode, _managerState.ProcedureEditMode);
    }

    // Scrolls to the item at the specified index within the ScrollRect's content area
    public void ScrollToIndex(int index)
    {
        if (_scrollRect == null || _scrollRect.content == null)
        {
            Debug.LogWarning("ScrollRect or content is null");
            return;
        }

        RectTransform content = _scrollRect.content;
        int childCount = content.childCount;

        // Steps map one to one onto content children in order.
        if (index < 0 || index >= childCount)
        {
            Debug.LogWarning($"Index {index} is out of bounds (0 to {childCount - 1})");
            return;
        }

        RectTransform targetChild = content.GetChild(index) as RectTransform;
        if (targetChild == null)
        {
            Debug.LogWarning($"Target child at index {index} is not a RectTransform");
            return;
        }

        // Calculate the new vertical normalized position
        float contentHeight = content.rect.height;
        float viewportHeight = _scrollRect.viewport.rect.height;

        // The target child's anchored position is relative to the content's pivot
        float targetPositionY = Mathf.Abs(targetChild.anchoredPosition.y);

        // Calculate the normalized position (0 to 1) for verticalNormalizedPosition
        float normalizedPosition = 1f - Mathf.Clamp01((targetPositionY - (viewportHeight / 2)) / (contentHeight - viewportHeight));

        // Set the vertical normalized position of the ScrollRect
        _scrollRect.verticalNormalizedPosition = normalizedPosition;
    }

    // Destroys the GameObject if the procedure mode is edit and not TestPlay
    private void OnProcedureModeChange()
    {
        if(_managerState.ProcedureMode.Value == ProcedureManagerState.Mode.Edit && _managerState.ProcedureEditMode.Value != ProcedureManagerState.EditMode.TestPlay)
            Destroy(gameObject);
    }

    private void OnDestroy()
    {
        SynergyStateManager.ClearAllSubscriptions<ProcedureDropdownGoToIndex>(this);
    }
}
