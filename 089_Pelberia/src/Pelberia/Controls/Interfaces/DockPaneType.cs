/*
 * Names the kinds of dock pane; Unknown is 0, the default, and the others count up from 1.
 */
namespace Pelberia.Controls.Interfaces;

public enum DockPaneType
{
    Unknown = 0,
    CustomEditsPermanentPane,
    TimelinesPermanentPane,
    VideoAssetsPermanentPane,
    TaggingPane,
    VideoAssetsPane,
    DynamicEditPane,
    TaggingTemplatesPermanentPane,
    LearningPane,
    MessagesPane,
    DeletedEditsPane
}
