/*
 * Builds the panel's visual tree and returns its root: a two-column Grid whose stretching left
 * column holds an inner Grid with a hyperlink-styled Button and a plain TextBlock, and whose
 * auto-sized right column holds a one-unit-wide Rectangle. Both the link text and the plain text
 * bind to the same property path. One bound boolean shows the Button and its negation shows the
 * TextBlock, so for a true or false value only one of them is visible. Each element is wrapped in
 * BeginInit/EndInit, and each PushParent on the context is matched by a PopParent, so bindings
 * created in between resolve against the element currently on top of the parent stack.
 */
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Media.Immutable;

namespace Pelberia.Editor.View.Panels {
    public partial class MediaPanel : UserControl {
        
        private partial class XamlClosure_68 {
            
            public static object Build_13(global::System.IServiceProvider param) {
                global::CompiledAvaloniaXaml.XamlIlContext.Context<MediaPanel> context = CreateContext(param);
                context.IntermediateRoot = new Grid();
                object result = context.IntermediateRoot;
                ISupportInitialize rootInit = ((ISupportInitialize)(result));
                rootInit.BeginInit();
                Grid rootGrid = ((Grid)(result));
                context.PushParent(rootGrid);
                // Column 0 takes all remaining width and holds the info grid, because the info
                // grid sets no Grid.Column. Column 1 is sized to its content, so it is as wide as
                // the one-unit Rectangle placed in it.
                rootGrid.ColumnDefinitions = new ColumnDefinitions {
                    new ColumnDefinition(new GridLength(1, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(0, GridUnitType.Auto))
                };
                // The colour has alpha zero, so it is fully transparent. Being a brush rather than
                // null, it still lets the whole grid area receive pointer hits. Template priority
                // means a local value set on the control later overrides it.
                rootGrid.SetValue(Panel.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu), BindingPriority.Template);
                global::Avalonia.Controls.Controls rootChildren = rootGrid.Children;
                Grid infoGrid = new Grid();
                ISupportInitialize infoGridInit = ((ISupportInitialize)(infoGrid));
                infoGridInit.BeginInit();
                rootChildren.Add(infoGrid);
                context.PushParent(infoGrid);
                // The margin is 10 on the left and 2 on the right, with none at the top or bottom.
                // Left alignment keeps the info grid from stretching across the star column.
                infoGrid.SetValue(Layoutable.MarginProperty, new Thickness(10.0, 0.0, 2.0, 0.0), BindingPriority.Template);
                infoGrid.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, BindingPriority.Template);
                infoGrid.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                global::Avalonia.Controls.Controls infoChildren = infoGrid.Children;
                Button folderButton = new Button();
                ISupportInitialize folderButtonInit = ((ISupportInitialize)(folderButton));
                folderButtonInit.BeginInit();
                infoChildren.Add(folderButton);
                context.PushParent(folderButton);
                folderButton.Classes.Add("ForHyperLink");
                // NaN is Avalonia's auto width, so the button sizes to its link text.
                folderButton.SetValue(Layoutable.WidthProperty, double.NaN, BindingPriority.Template);
                // The markup extension reads the target property from the context while it
                // provides its value. The target is reset to null afterwards so the next extension
                // does not see a stale property.
                context.ProvideTargetProperty = Button.CommandProperty;
                // This is a reflection binding, so the path is resolved at run time. It starts
                // from the element named Root, not from the button's own DataContext.
                Binding commandBinding = new ReflectionBindingExtension("#Root.DataContext.OpenAssetOriginalLocationFolderCommand").ProvideValue(context);
                context.ProvideTargetProperty = null;
                folderButton.Bind(Button.CommandProperty, commandBinding);
                context.ProvideTargetProperty = Button.CommandParameterProperty;
                // A compiled binding with no path yields the current DataContext itself, so the
                // command receives that object as its parameter.
                CompiledBindingExtension commandParameterBinding = new CompiledBindingExtension().ProvideValue(context);
                context.ProvideTargetProperty = null;
                folderButton.Bind(Button.CommandParameterProperty, commandParameterBinding);
                context.ProvideTargetProperty = Visual.IsVisibleProperty;
                // The button is visible when the two-step path evaluates to true.
                CompiledBindingExtension buttonVisibleBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder(1).Property(global::CompiledAvaloniaXaml.XamlIlHelpers.fmm(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Property(global::CompiledAvaloniaXaml.XamlIlHelpers.fmo(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build()).ProvideValue(context);
                context.ProvideTargetProperty = null;
                folderButton.Bind(Visual.IsVisibleProperty, buttonVisibleBinding);
                TextBlock linkText = new TextBlock();
                ISupportInitialize linkTextInit = ((ISupportInitialize)(linkText));
                linkTextInit.BeginInit();
                ((ContentControl)(folderButton)).Content = linkText;
                context.PushParent(linkText);
                linkText.Classes.Add("HyperLink");
                linkText.SetValue(Layoutable.MarginProperty, new Thickness(4.0, 4.0, 4.0, 4.0), BindingPriority.Template);
                linkText.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center, BindingPriority.Template);
                linkText.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                context.ProvideTargetProperty = TextBlock.TextProperty;
                CompiledBindingExtension linkTextBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder(1).Property(global::CompiledAvaloniaXaml.XamlIlHelpers.fmm(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Property(global::CompiledAvaloniaXaml.XamlIlHelpers.fmr(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build()).ProvideValue(context);
                context.ProvideTargetProperty = null;
                linkText.Bind(TextBlock.TextProperty, linkTextBinding);
                // Pops the link TextBlock and then, at 74, the button, in reverse order of
                // pushing. This leaves the info grid on top before the plain TextBlock is pushed.
                context.PopParent();
                linkTextInit.EndInit();
                context.PopParent();
                folderButtonInit.EndInit();
                global::Avalonia.Controls.Controls infoChildrenAfterButton = infoGrid.Children;
                TextBlock plainText = new TextBlock();
                ISupportInitialize plainTextInit = ((ISupportInitialize)(plainText));
                plainTextInit.BeginInit();
                infoChildrenAfterButton.Add(plainText);
                context.PushParent(plainText);
                plainText.SetValue(Layoutable.MarginProperty, new Thickness(4.0, 4.0, 4.0, 4.0), BindingPriority.Template);
                plainText.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left, BindingPriority.Template);
                plainText.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
                context.ProvideTargetProperty = Visual.IsVisibleProperty;
                // This is the same path as the button's visibility, but with Not() applied, so the
                // plain text shows exactly when the link button is hidden.
                CompiledBindingExtension plainTextVisibleBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder(1).Not().Property(global::CompiledAvaloniaXaml.XamlIlHelpers.fmm(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Property(global::CompiledAvaloniaXaml.XamlIlHelpers.fmo(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build()).ProvideValue(context);
                context.ProvideTargetProperty = null;
                plainText.Bind(Visual.IsVisibleProperty, plainTextVisibleBinding);
                context.ProvideTargetProperty = TextBlock.TextProperty;
                // This uses the same text path as the link, so both views show identical text, and
                // only their styling and clickability differ.
                CompiledBindingExtension plainTextBinding = new CompiledBindingExtension(new CompiledBindingPathBuilder(1).Property(global::CompiledAvaloniaXaml.XamlIlHelpers.fmm(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Property(global::CompiledAvaloniaXaml.XamlIlHelpers.fmr(), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build()).ProvideValue(context);
                context.ProvideTargetProperty = null;
                plainText.Bind(TextBlock.TextProperty, plainTextBinding);
                context.PopParent();
                plainTextInit.EndInit();
                // Pops the info grid, leaving the root grid as the only parent on the stack.
                context.PopParent();
                infoGridInit.EndInit();
                global::Avalonia.Controls.Controls rootChildrenAfterInfo = rootGrid.Children;
                Rectangle rightGridLine = new Rectangle();
                ISupportInitialize rightGridLineInit = ((ISupportInitialize)(rightGridLine));
                rightGridLineInit.BeginInit();
                rootChildrenAfterInfo.Add(rightGridLine);
                rightGridLine.Name = "PART_RightGridLine";
                // Registering the name in the scope lets other code look up the Rectangle as
                // PART_RightGridLine. Setting Name alone would not add it to the scope.
                context.AvaloniaNameScope.Register("PART_RightGridLine", rightGridLine);
                // Placing the Rectangle in column 1 is what gives the auto column its one-unit
                // width. Stretch makes the line span the full height of the row.
                rightGridLine.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
                rightGridLine.SetValue(Layoutable.WidthProperty, 1.0, BindingPriority.Template);
                rightGridLine.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Stretch, BindingPriority.Template);
                rightGridLineInit.EndInit();
                // The Rectangle was never pushed, so this pop removes the root grid that was
                // pushed first. The parent stack is then empty before the root's EndInit runs.
                context.PopParent();
                rootInit.EndInit();
                return result;
            }
        }
    }
}
