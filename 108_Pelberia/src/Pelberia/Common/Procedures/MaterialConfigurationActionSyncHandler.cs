/*
 * Edits MaterialConfigurationAction entries. Changing Target alone is upgraded, through
 * TryFindRenderer, into a replacement of the whole action with the resolved renderer id and
 * submesh. Validation checks the renderer reference first and then the SubMesh value against it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Undo;

namespace Pelberia.Common.Procedures
{
    public class MaterialConfigurationActionSyncHandler : ConfigurationActionSyncHandler<MaterialConfigurationAction>
    {

        public MaterialConfigurationActionSyncHandler(ProcedureEditViewSync sync) : base(sync) { }

        public override ActionRecord UpgradeSetAction(ActionRecord oldRecord, List<string> handledNames, object handledObject, object newValue, List<string> childNames)
        {
            // Deeper paths, other fields, an empty new target and a renderer that cannot be found
            // all return null.
            if (childNames.Count != 1 || childNames[0] != "Target")
                return null;

            MaterialConfigurationAction action = handledObject as MaterialConfigurationAction;
            string newTarget = newValue as string;
            if (String.IsNullOrEmpty(newTarget))
                return null;

            if (TryFindRenderer(newTarget, action.SubMesh, out var rendID, out var subMesh))
            {
                MaterialConfigurationAction newAction = action.Clone();
                newAction.Target = rendID;
                newAction.SubMesh = subMesh;
                return new JsonEditor.SetActionRecord(Sync.Editor.UndoStack, handledNames, newAction, typeof(ImageConfigurationAction), oldRecord.Window);
            }
            return null;
        }
        public override string Validate(JsonEditor.TypeInstanceTracker displayTracker)
        {
            Renderer targetRenderer;
            // The submesh check runs only when the renderer reference returned no error.
            return ValidateRendererReference(displayTracker, "Target", out targetRenderer)
                ?? ValidateSubmeshCount(displayTracker, "SubMesh", targetRenderer);
        }
    }
}
