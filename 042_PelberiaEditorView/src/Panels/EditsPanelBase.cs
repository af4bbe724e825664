/*
 * Fixes the panel's view model to the edits panel view model for rows derived from
 * EditRowBaseViewModel.
 */
using System.ComponentModel;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Panels;

public abstract class EditsPanelBase<TEdit> : PanelBase<EditsPanelBaseViewModel<TEdit>, TEdit>
    where TEdit : EditRowBaseViewModel
{
    protected EditsPanelBase()
    {
    }
}
