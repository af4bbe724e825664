/*
 * Shows one step group or one step of a procedure as a row. A null step makes a group row with a
 * foldout. A step row shows its running number across the whole procedure, the first operation's
 * icon and a count of further operations. Each LateUpdate compares the row with the player state's
 * current step group and step to show the active markers and, while the row is hovered, a go-to
 * button. That button asks the player state's callback handler to jump to the row's step or group.
 */
using System;
using System.Linq;
using Pelberia.Common.Procedures;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BelvoTo.Utilities;
using FoldoutTransform = System.ValueTuple<Pelberia.Common.JsonEditor.RuntimeInfoBarStepEntry, bool>;

namespace Pelberia.Common.JsonEditor
{
    public class RuntimeInfoBarStepEntry : MonoBehaviour
    {
        [SerializeField] private RectTransform _rectTransform;
        [Header("Text")]
        [SerializeField] private TMP_Text _nameText;
        [SerializeField] private TMP_Text _numberText;
        [Header("Operation icon")]
        [SerializeField] private Image _operationIcon;
        [SerializeField] private TMP_Text _operationCountText;
        [Header("Foldout")]
        [SerializeField] private Toggle _foldoutToggle;
        [SerializeField] private GameObject _foldoutOn;
        [SerializeField] private GameObject _foldoutOff;
        [Header("Go to step")]
        [SerializeField] private Button _gotoStepButton;
        [SerializeField] private BelvoTo.Synergy.Shared.SynergyTooltipTrigger _gotoStepTooltip;
        [Header("Misc")]
        [SerializeField] private GameObject _stepGroupActiveGameObject;
        [SerializeField] private GameObject _stepActiveGameObject;

        private Action<FoldoutTransform> _onFoldoutToggled = null;
        private Procedure _procedure = null;
        private ProcedurePlayerState _playerState = null;
        
        public RectTransform RectTransform => _rectTransform;
        public bool IsStepGroup => Step == null;
        public bool IsStep => Step != null;
        public StepGroup StepGroup { get; private set; }
        public Step Step { get; private set; }
        
        private void Awake()
        {
            _foldoutToggle.onValueChanged.AddListener(OnFoldoutToggled);
            _gotoStepButton.onClick.AddListener(OnGotoStepButtonClicked);
        }

        private void LateUpdate()
        {
            // The go-to button is hidden on the row of the current step. A group's active marker
            // shows only while the group's foldout is off.
            bool isCurrentStepGroup = _playerState.StepGroup.Value == StepGroup;
            bool isCurrentStep = _playerState.Step.Value == Step;
            
            _gotoStepButton.gameObject.SetActive(!isCurrentStep && RectTransformUtility.RectangleContainsScreenPoint(_rectTransform, InputUtil.GetInputPosition()));
            _stepGroupActiveGameObject.SetActive(IsStepGroup && isCurrentStepGroup && !_foldoutToggle.isOn);
            _stepActiveGameObject.SetActive(IsStep && isCurrentStep);
        }

        /// <summary>
        /// Hides every optional element first, so a group row never keeps a step row's number or
        /// icon. The foldout is set without notification so initialising does not call the owner.
        /// </summary>
        public void Init(StepGroup stepGroup, Step step, bool isFoldedOut, Action<FoldoutTransform> onFoldoutToggled, Procedure procedure, ProcedurePlayerState playerState)
        {
            StepGroup = stepGroup;
            Step = step;
            _onFoldoutToggled = onFoldoutToggled;
            _procedure = procedure;
            _playerState = playerState;
            
            _numberText.gameObject.SetActive(false);
            _operationIcon.gameObject.SetActive(false);
            _operationCountText.gameObject.SetActive(false);
            _stepGroupActiveGameObject.SetActive(false);
            _stepActiveGameObject.SetActive(false);

            if (IsStepGroup)
            {
                _nameText.text = RuntimeInfoBar.GetStepGroupTitle(stepGroup);
                _gotoStepTooltip.SetTooltip("Go to this step group");
            }
            else
            {
                _nameText.text = RuntimeInfoBar.GetStepTitle(step);
                _gotoStepTooltip.SetTooltip("Go to this step");
                _numberText.text = GetStepIndex().ToString();
                _numberText.gameObject.SetActive(true);
                
                // Uses the first operation's icon, or null when the step has no operations, which
                // disables the image. Extra operations show as a count: three operations give
                // "+2", and one gives empty text.
                Sprite operationSprite = step.Operations.Select(operation => DisplayTypeInfo.GetCachedInfoForType(operation.GetType()).IconSprite).FirstOrDefault();
                _operationIcon.sprite = operationSprite;
                _operationCountText.text = step.Operations.Count > 1 ? $"+{step.Operations.Count - 1}" : "";
                _operationIcon.enabled = operationSprite != null;
                _operationIcon.gameObject.SetActive(true);
                _operationCountText.gameObject.SetActive(true);
            }

            _foldoutToggle.gameObject.SetActive(IsStepGroup);
            _foldoutToggle.SetIsOnWithoutNotify(isFoldedOut);
            
            gameObject.SetActive(true);
            
            UpdateToggleState();
            UpdateUiState();
        }
        
        private void OnFoldoutToggled(bool value)
        {
            UpdateToggleState();
            _onFoldoutToggled?.Invoke((this, _foldoutToggle.isOn));
        }
        
        /// <summary>
        /// When the callback handler is null, the click does nothing.
        /// </summary>
        private void OnGotoStepButtonClicked()
        {
            if (Step != null)
                _playerState.CallbackHandler?.UserSetAbsoluteStep(Step);
            else
                _playerState.CallbackHandler?.UserSetAbsoluteStepGroup(StepGroup);
        }

        private void UpdateToggleState()
        {  
            _foldoutOn.SetActive(_foldoutToggle.isOn);
            _foldoutOff.SetActive(!_foldoutToggle.isOn);
        }

        private void UpdateUiState()
        {
        }

        /// <summary>
        /// Returns the one-based position of this step, counted across all groups in order. With
        /// groups of 2 and 3 steps, the second step of the second group is 4. A step not found in
        /// the procedure gets the total step count plus one.
        /// </summary>
        private int GetStepIndex()
        {
            int index = 1;

            foreach (StepGroup stepGroup in _procedure.StepGroups)
            {
                foreach (Step step in stepGroup.Steps)
                {
                    if (step == Step)
                        return index;
                    
                    index++;
                }
            }

            return index;
        }
    }
}
