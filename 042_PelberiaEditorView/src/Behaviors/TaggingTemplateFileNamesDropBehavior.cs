/*
 * File name drop behavior for the tagging template grid, with drop position feedback turned off.
 */
using Pelberia.Editor.ViewModel.ViewModel.Dialogs.Media;

namespace Pelberia.Editor.View.Behaviors {
    public class TaggingTemplateFileNamesDropBehavior : GridViewFileNamesDragDropBehavior<FileViewModel> {
        protected override bool ShouldShowDropPositionFeedbackPresenter => false;
    }
}
