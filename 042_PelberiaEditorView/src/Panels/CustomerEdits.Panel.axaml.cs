using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Data.Core.Plugins;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml.MarkupExtensions;
using ReactiveUI;
using Serilog;
using Pelberia.Editor.ViewModel.Panels;

namespace Pelberia.Editor.View.Panels;

public partial class CustomerEditsPanel : EditsPanelBase<CustomerEditRowViewModel>
{
    public CustomerEditsPanel()
    {
        BuildLayout();
    }
}
