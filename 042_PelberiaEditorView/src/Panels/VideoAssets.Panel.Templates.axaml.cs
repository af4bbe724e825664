/*
 * Builds in code the value converters and data-grid cell templates that the video assets panel
 * uses. The converter factories return a new instance on each call. The name cell template lays
 * out a three-column grid per asset row: a video icon, the name, and a playing marker, with both
 * icons coloured from the enclosing DataGridCell. The editing template yields a text box whose
 * validation behavior reads the row's name. The operations template renders a collection as a
 * vertical list and calls a caller-supplied builder for each entry.
 */
namespace Pelberia.Editor.View.Panels {
    using System;
    using global::Avalonia;
    using global::Avalonia.Controls;
    using global::Avalonia.Controls.Shapes;
    using global::Avalonia.Controls.Templates;
    using global::Avalonia.Data;
    using global::Avalonia.Layout;
    using global::Avalonia.Media;
    using global::Avalonia.Xaml.Interactivity;
    using DynamicData.Binding;
    using Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel;
    using Pelberia.Editor.ViewModel.Panels;
    using Pelberia.Themes.Avalonia.Behaviors.Validation;
    
    
    public partial class VideoAssetsPanel : PanelBase<VideoAssetsPanelViewModel, global::Pelberia.Editor.Infrastructure.SourceManager.Mvvm.ViewModel.AssetViewModel> {
        private sealed partial class Templates {
            /// <summary>
            /// Each factory constructs a fresh converter, so two consumers never receive the same
            /// converter object from one call.
            /// </summary>
            public static object CreateDateToLocalStringConverter() {
                return new Pelberia.Editor.View.ValueConverters.DateToLocalStringConverter();
            }
            public static object CreateFileSizeConverter() {
                return new Pelberia.Editor.View.ValueConverters.LongToReadableFileSizeValueConverter() {
                            ZeroValueSubstitute = ""};
            }
            public static object CreateGameTypeConverter() {
                return new Pelberia.Editor.View.ValueConverters.GameTypeToHumanReadableStringConverter();
            }
            public static object CreateBooleanAndConverter() {
                return new Pelberia.Themes.Avalonia.ValueConverters.BooleanAndConverter();
            }
            public static object CreateLocationStatusConverter() {
                return new Pelberia.Editor.View.Converters.LocationStatusToStringConverter();
            }
            /// <summary>
            /// The binding walks up the visual tree to the nearest DataGridCell and reads its
            /// Foreground. The icons then repaint whenever the cell's foreground changes, for
            /// example on selection. A new Binding is built for each icon that uses it.
            /// </summary>
            private static Binding CreateCellForegroundBinding() {
                return new Binding("Foreground") {
                            RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor) {
                                AncestorType = typeof(DataGridCell)}};
            }
            public static IDataTemplate CreateNameCellTemplate() {
                return new FuncDataTemplate<AssetViewModel>((asset, scope) => {
                    Grid grid = new Grid();
                    // The icon and the marker take their natural widths. Because the grid is
                    // left-aligned and sizes to its content, the star column ends up only as wide
                    // as the name.
                    grid.ColumnDefinitions = new ColumnDefinitions("Auto,*,Auto");
                    // The margin comes from a theme resource through an observable, so this cell
                    // lines up with plain text columns and follows the resource if it changes.
                    grid.Bind(Layoutable.MarginProperty, grid.GetResourceObservable("DataGridTextColumnCellTextBlockMargin"));
                    grid.HorizontalAlignment = HorizontalAlignment.Left;

                    global::Avalonia.Controls.Shapes.Path videoIcon = new global::Avalonia.Controls.Shapes.Path();
                    grid.Children.Add(videoIcon);
                    Grid.SetColumn(videoIcon, 0);
                    videoIcon.Width = 16;
                    // NaN leaves the height automatic. With Uniform stretch, the geometry scales
                    // to the 16-pixel width and keeps its aspect ratio.
                    videoIcon.Height = double.NaN;
                    videoIcon.Margin = new Thickness(0, 0, 6, 0);
                    videoIcon.VerticalAlignment = VerticalAlignment.Center;
                    videoIcon.Bind(global::Avalonia.Controls.Shapes.Path.DataProperty, videoIcon.GetResourceObservable("Video"));
                    videoIcon.Bind(Shape.FillProperty, CreateCellForegroundBinding());
                    // Hit testing is off so that clicks reach the cell beneath, and row selection
                    // and editing still respond.
                    videoIcon.IsHitTestVisible = false;
                    videoIcon.Stretch = Stretch.Uniform;

                    TextBlock name = new TextBlock();
                    grid.Children.Add(name);
                    Grid.SetColumn(name, 1);
                    // The path resolves against the grid's DataContext, which is the row's asset;
                    // the template's asset parameter itself is never read.
                    name.Bind(TextBlock.TextProperty, new Binding("Name"));

                    global::Avalonia.Controls.Shapes.Path playingIcon = new global::Avalonia.Controls.Shapes.Path();
                    grid.Children.Add(playingIcon);
                    playingIcon.Classes.Add("JumpInWhenVisible");
                    Grid.SetColumn(playingIcon, 2);
                    playingIcon.Width = 15;
                    playingIcon.Height = 15;
                    playingIcon.Margin = new Thickness(10, 0, 0, 0);
                    playingIcon.Bind(global::Avalonia.Controls.Shapes.Path.DataProperty, playingIcon.GetResourceObservable("VideoPlaying"));
                    playingIcon.Bind(Shape.FillProperty, CreateCellForegroundBinding());
                    playingIcon.IsHitTestVisible = false;
                    // The playing marker is bound to IsPlaying and shows only while the media
                    // player plays the asset; the JumpInWhenVisible class keys its animation to that
                    // visibility change.
                    playingIcon.Bind(Visual.IsVisibleProperty, new Binding("IsPlaying"));
                    return grid;
                });
            }
            public static IDataTemplate CreateNameEditingTemplate() {
                // The text box gets no Text binding here. The behavior added below only observes
                // the row's name through the box.
                return new FuncDataTemplate<object>((item, scope) => {
                    TextBox textBox = new TextBox();
                    textBox.Classes.Add("ToolTipValidationError");
                    BehaviorCollection behaviors = Interaction.GetBehaviors(textBox);
                    // The behavior is not in the visual tree, so the rule reads the name through
                    // the text box's DataContext, the row asset the cell shows.
                    BindingValidationRulesTextBoxBehavior validation = new BindingValidationRulesTextBoxBehavior();
                    // Setting Source to the text box makes the path start at the box itself rather
                    // than at the behavior, which has no DataContext of its own.
                    validation.Bind(BindingValidationRulesTextBoxBehavior.TextProperty, new Binding("DataContext.Name") { Source = textBox });
                    validation.ValidationRules.Add(new NotEmptyStringValidationRule());
                    behaviors.Add(validation);
                    return textBox;
                });
            }
            /// <summary>
            /// buildItem runs once per operation and must return a new Control on each call,
            /// because one control can have only one parent.
            /// </summary>
            public static IDataTemplate CreateOperationsTemplate(Func<Control> buildItem) {
                return new FuncDataTemplate<IObservableCollection<AssetOperationViewModel>>((operations, scope) => {
                    ItemsControl items = new ItemsControl();
                    items.Name = "operations";
                    // The scope may be null, so registration is skipped then; the Name is still
                    // set directly on the control.
                    scope?.Register("operations", items);
                    // A path-less Binding feeds ItemsSource from the DataContext itself, which is
                    // the operations collection the template was applied to.
                    items.Bind(ItemsControl.ItemsSourceProperty, new Binding());
                    items.ItemsPanel = new FuncTemplate<Panel>(() => new StackPanel {
                                HorizontalAlignment = HorizontalAlignment.Stretch,
                                VerticalAlignment = VerticalAlignment.Top,
                                Orientation = Orientation.Vertical});
                    // Both lambda arguments are ignored. The ItemsControl gives each generated
                    // control the operation as its DataContext, so bindings inside what buildItem
                    // returns resolve against that operation.
                    items.ItemTemplate = new FuncDataTemplate<object>((operation, itemScope) => buildItem());
                    return items;
                });
            }
        }
    }
}
