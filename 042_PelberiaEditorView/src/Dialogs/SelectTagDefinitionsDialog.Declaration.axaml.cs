using Pelberia.Editor.ViewModel.Dialogs;

namespace Pelberia.Editor.View.Dialogs;

/// <summary>
/// Interaction logic for SelectTagDefinitionsDialog.xaml
/// </summary>
public partial class SelectTagDefinitionsDialog : DialogBase
{

}
