/*
 * Edits ImageConfigurationAction entries. Changing Target alone is upgraded, through
 * TryFindRenderer, into a replacement of the whole action carrying the resolved renderer id and
 * submesh. Validation checks the renderer reference first and then the SubMesh value against that
 * renderer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Undo;
using Synergy.Modules.PopupSystem;
using TMPro;

namespace Pelberia.Common.Procedures
{
    public class ImageConfigurationActionSyncHandler : ConfigurationActionSyncHandler<ImageConfigurationAction>
    {

        public ImageConfigurationActionSyncHandler(ProcedureEditViewSync sync) : base(sync) { }

        public override ActionRecord UpgradeSetAction(ActionRecord oldRecord, List<string> handledNames, object handledObject, object newValue, List<string> childNames)
        {
            // Any deeper path or any other field returns null, as do an empty new target and a
            // renderer that cannot be found.
            if (childNames.Count != 1 || childNames[0] != "Target")
                return null;

            ImageConfigurationAction action = handledObject as ImageConfigurationAction;

            string newTarget = newValue as string;
            if (String.IsNullOrEmpty(newTarget))
                return null;

            if (TryFindRenderer(newTarget, action.SubMesh, out var rendID, out var subMesh))
            {
                ImageConfigurationAction newAction = action.Clone();
                newAction.Target = rendID;
                newAction.SubMesh = subMesh;
                return new JsonEditor.SetActionRecord(Sync.Editor.UndoStack, handledNames, newAction, typeof(ImageConfigurationAction), oldRecord.Window);
            }
            return null;
        }

        public override string Validate(JsonEditor.TypeInstanceTracker displayTracker)
        {
            Renderer targetRenderer;
            // ?? returns the renderer error when there is one, so the submesh check runs only once
            // the reference has passed.
            return ValidateRendererReference(displayTracker, "Target", out targetRenderer)
                ?? ValidateSubmeshCount(displayTracker, "SubMesh", targetRenderer);
        }
    }
}
