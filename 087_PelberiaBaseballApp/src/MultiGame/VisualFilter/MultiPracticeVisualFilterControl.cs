using System.Collections.Generic;
using System.Linq;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Styling;

using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Core.ViewModels.MultiGame;
using Pelberia.Baseball.Resources.Core;

using NExpander = Avalonia.Controls.Expander;
using NVisualFilter = Pelberia.Baseball.Resources.Model.MultiGame.VisualFilter;
using NDataFilter = Pelberia.Baseball.Resources.Core.DataFilter;

namespace Pelberia.Baseball.App.MultiGame.VisualFilter
{
    public sealed partial class MultiPracticeVisualFilterControl : UserControl
    {
        private IEnumerable<NExpander>? _expanders;

        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public MultiPracticeVisualFilterControl()
        {
            InitializeComponent();

            var dataFilterStateProvider = Splat.Locator.Current.GetService<IMultiPracticeDataFilterStateProvider>();
            dataFilterStateProvider?.EndLoadData.Listen(this, OnLoadDataEnded);
        }

        void OnLoadDataEnded(Model.DataFilters.DataFilter dataFilter)
        {
            if (DataContext is MultiVisualizationViewModel vmg)
            {
                // The provider reports loads for any data filter; only the one behind this panel's
                // view model collapses it.
                if (vmg.Model?.DataFilter == dataFilter)
                {
                    // Stays null until the control is first attached, so a load that ends earlier
                    // collapses nothing.
                    if (_expanders is not null)
                    {
                        foreach (var expander in _expanders)
                        {
                            expander.IsExpanded = false;
                        }
                    }
                }
            }
        }

        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);
            // The query is lazy, so each load end walks the current logical tree again and finds
            // nested expanders too.
            _expanders = this.GetLogicalDescendants().OfType<NExpander>();
        }
    }
}
