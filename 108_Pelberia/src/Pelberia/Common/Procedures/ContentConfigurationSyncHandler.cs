/*
 * Editor handler for ContentConfiguration entries. When one is selected in the content
 * configuration window, it builds a gizmo context for the first selected child: grab points on the
 * content model, or a non-VR rotation shown as an outline on the viewer root. It reports content
 * that failed to load as a validation error outside that window, and tells the editor about
 * instance changes after adds and deletes. A FileName edit is upgraded into a rename action that
 * picks an unused name.
 */
using Pelberia.Common.JsonEditor;
using Pelberia.Common.Undo;
using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class ContentConfigurationSyncHandler : TypeSyncHandler<ContentConfiguration>
    {
        public ContentConfigurationSyncHandler(ProcedureEditViewSync sync) : base(sync)
        {

        }

        /// <summary>
        /// The context is set only for a ProcedureContentConfigurationWindow. When the first
        /// selected child is neither grab points nor NonVrRotation, or nothing is selected, info is
        /// still null when passed on.
        /// </summary>
        public override async void Select(TypeInstanceTracker tracker, List<TypeInstanceTracker> selectedChildren)
        {
            base.Select(tracker, selectedChildren);


            TrackerInfo info = null;
            ProcedureContentConfigurationWindow contentWindow = tracker.Window as ProcedureContentConfigurationWindow;
            if (contentWindow != null)
            {
                // The photo booth may be missing, so the content object and its parent can both be
                // null.
                GameObject contentObject = contentWindow.Manager.GetComponent<ProcedureEditor>().ContentPhotoBooth?.GetModelObject();
                Transform contentParent = contentWindow.Manager.GetComponent<ProcedureEditor>().ContentPhotoBooth?.ContentParent;

                if(selectedChildren.Count > 0)
                {
                    string localId = selectedChildren[0].LocalId;
                    switch (localId)
                    {
                        case nameof(ContentConfiguration.LeftGrabPoints):
                        case nameof(ContentConfiguration.RightGrabPoints):
                            info = new TrackerInfo(tracker, false);
                            info.CustomTarget = contentObject;
                            // Grab point gizmos target the content model and are placed relative
                            // to the booth's content parent.
                            info.SetGrabPoint(tracker, selectedChildren, contentParent);
                            break;
                        case nameof(ContentConfiguration.NonVrRotation):
                            info = new TrackerInfo(tracker, false);
                            info.CustomTarget = contentObject;
                            // The rotation is edited on a separate child info attached to the
                            // viewer root and drawn as an outline, while the outer info targets
                            // the content model.
                            TrackerInfo rotationInfo = new TrackerInfo(tracker, false);
                            Transform vrRootTransform = Sync.Editor.CurrentLivePlayer.GetViewerRootTransform();
                            rotationInfo.SetRotation(localId, null, false, vrRootTransform);
                            rotationInfo.ShowAsOutline = true;
                            info.SetCustomChild(rotationInfo);
                            break;
                    }
                }

                await Sync.SetTransformManipulationContext(info);
            }
        }

        public override void Refresh(object updatedObject, DetailedStateTarget timeTarget)
        {
            base.Refresh(updatedObject, timeTarget);
            // The context is updated after the base refresh, so it reflects the refreshed values.
            Sync.UpdateContext(true);
        }

        public override string Validate(TypeInstanceTracker displayTracker)
        {
            // The load check runs only outside the content configuration window. A missing cache
            // entry counts as a failed load. Content types other than picture, video and model
            // fall through to the base validation.
            if (displayTracker.Window.WindowID != "CONTENTCONFIGURATION")
            {
                ContentConfiguration invalidConfiguration = displayTracker.Value as ContentConfiguration;
                if (invalidConfiguration != null)
                {
                    ContentCache.ContentCacheEntry entry = Sync.Editor.CurrentLivePlayer.Cache.GetCacheEntry(invalidConfiguration.UID);
                    if (entry == null)
                    {
                        Debug.Log("Validate: Could not find UID "+ invalidConfiguration.UID + " in cache");
                    }

                    if (entry == null || entry.State == ContentCache.LoadState.LOAD_FAILED)
                    {
                        Debug.Log("Load of UID " + invalidConfiguration.UID + " failed");
                        switch (invalidConfiguration.ContentType)
                        {
                            case BelvoTo.ContentSystem.ContentType.PICTURE:
                                return "Could not load Image";
                            case BelvoTo.ContentSystem.ContentType.VIDEO:
                                return "Could not load Video";
                            case BelvoTo.ContentSystem.ContentType.MODEL:
                                return "Could not load Model";
                        }
                    }
                }
            }
            return base.Validate(displayTracker);
        }

        protected override void OnPostDelete(List<object> parentChain, ContentConfiguration configuration)
        {
            base.OnPostDelete(parentChain, configuration);
            // InstanceChange runs after the base delete, so the editor sees the configuration
            // already removed.
            Sync.Editor.InstanceChange();
        }

        public override void AddNew(InsertOrDeleteAction action, List<object> parentChain, int index, object addedObject)
        {
            base.AddNew(action, parentChain, index, addedObject);
            Sync.Editor.InstanceChange();
        }

        public override ActionRecord UpgradeSetAction(ActionRecord oldRecord, List<string> handledNames, object handledObject, object newValue, List<string> childNames)
        {
            ContentConfiguration configurationValue = handledObject as ContentConfiguration;
            // Only a record of exactly type SetActionRecord is upgraded, not subclasses of it.
            if (oldRecord.GetType() == typeof(Pelberia.Common.JsonEditor.SetActionRecord) &&
                configurationValue != null)
            {
                if (childNames.Count == 1 && childNames[0] == nameof(ContentConfiguration.FileName))
                {
                    LocalizedBundle.ContentGroupId contentType = configurationValue.GetContentGroup();

                    // The full name chain is handledNames followed by childNames, e.g. [a, b] plus
                    // [FileName] gives [a, b, FileName].
                    List<string> localChildNames = new List<string> (handledNames);
                    localChildNames.AddRange(childNames);
                    // Asks the loader for a name not already used in this content group, so the
                    // rename cannot collide with an existing file.
                    string uniqueNewValue = Sync.Editor.CurrentLivePlayer.LocalizedLoader.GetUnusedObjectName((string)newValue, null, contentType);
                    Debug.Log("Trying to upgrade set action to rename action " + contentType + " to " + uniqueNewValue);
                    return new RenameFileActionRecord(Sync.Editor.UndoStack, localChildNames, configurationValue.FileName, uniqueNewValue, null, contentType, oldRecord.Window);
                }
            }
            return null;
        }
    }
}
