/*
 * Shows a list of T content configurations in the editor, offering a dropdown to add an element
 * from a local file or from the backend. SetupCallbacks caches the manager and its ProcedureEditor
 * for subclasses. IsTypeSupported accepts exactly List<T> once the base checks pass.
 */
using System;
using System.Collections.Generic;
using Common.CVI;
using UnityEngine;
using UnityEngine.UI;
using Pelberia.Common.JsonEditor;

namespace Pelberia.Common.Procedures
{
    public class DisplayBaseContentList<T> : DisplayFoldableList where T : BaseContentConfiguration
    {
        [SerializeField] protected PopupMenuDropdown _addNewDropdown;
        
        private ProcedureContentUtility _procedureContentUtility;
        
        protected ProcedureEditor _procedureEditor;
        private JsonEditorManager _manager;
        
        /// <summary>
        /// With a dropdown the user picks the source; without one the local-file handler runs at
        /// once. Both handlers have empty bodies here, so nothing is added unless a subclass
        /// overrides them.
        /// </summary>
        protected override void NewElementClicked()
        {
            if (_addNewDropdown != null)
            {
                _addNewDropdown.ClearCallbacks();
                _addNewDropdown.SetCallback("local", NewElementFromFile);
                _addNewDropdown.SetCallback("cloud", NewElementFromBackend);
                _addNewDropdown.SetCallback("empty", null, () => { return false; });
                _addNewDropdown.ToggleShow();
                return;
            }
            
            NewElementFromFile();
        }

        protected virtual void NewElementFromFile()
        {
            
        }
        
        protected virtual void NewElementFromBackend()
        {
            
        }
        
        protected override void SetupCallbacks()
        {
            base.SetupCallbacks();

            _manager = _tracker.Window.Manager;
            _procedureEditor = _manager.GetComponent<ProcedureEditor>();
        }
        
        public override bool IsTypeSupported(Type type, List<string> parentPrefix)
        {
            if (!base.IsTypeSupported(type, parentPrefix))
            {
                return false;
            }

            return type == typeof(List<T>);
        }
    }
}
