/*
 * Names the info bubbles the editor can show. The 15 members take implicit values 0 to 14 in
 * declaration order, so inserting or reordering a member changes the number of every member after
 * it.
 */
namespace Pelberia.Editor.Model.Configuration;

public enum InfoBubbleKind
{
    ControlPanelTrimButton,
    ImportDialogSettings,
    CameraPanelLoginInfoText,
    LiveCaptureDialogSettings,
    EditsFoldersExpander,
    ShotChartExpander,
    ControlPanelTextOverlayButton,
    MaxTrialControlPanelAutoTrimButton,
    MaxTrialMainWindowImportVideoButton,
    MaxTrialMainWindowLiveCaptureButton,
    MaxTrialSourceEditsAddButton,
    MaxTrialTaggingTemplateAddButton,
    MaxTrialExportEditCombineIntoSingleFileCheckBox,
    MaxTrialStatusBarUnreadThreadsButton,
    VideosPaneReplaceButton
}
