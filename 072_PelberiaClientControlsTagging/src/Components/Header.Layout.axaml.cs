/*
 * Builds the header of a tagging pane in code. It has a row of shape tools, shown only in edit
 * mode, and pane controls for edit mode, undocking, opacity and pinning. InitializeComponent
 * registers converters as deferred resources, adds the styles, then creates the controls, most of
 * which bind to the view model in DataContext. The helper methods build the repeated controls and
 * look up converters and brushes through FindStaticResource, so they depend on the resources
 * registered first. The selected tool and court are shown by comparing the view model's selection
 * with each control's own value through a matching converter.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Markup;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Path = Avalonia.Controls.Shapes.Path;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

using ReactiveUI;

using Pelberia.Client.Controls.Tagging.Avalonia.Components;
using Pelberia.Client.Controls.Tagging.ViewModels;
using Pelberia.Client.Skia.Primitives;
using Pelberia.Client.Skia.Shapes.Abstraction.ShotChart;
using Pelberia.Editor.ViewModel.Resources;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Client.Controls.Tagging.Components
{
    public partial class Header : UserControl
    {
        /// <summary>
        /// Builds the header in code rather than markup. Resources are registered first because the
        /// styles and controls below look up converters and brushes through FindStaticResource
        /// while being built.
        /// </summary>
        private void InitializeComponent()
        {
            Name = "Root";

            var resources = new ResourceDictionary();
            resources.AddDeferred("MatchingEnumToBoolConverter", BuildMatchingEnumToBoolConverter);
            resources.AddDeferred("SkiaColorToBrushConverter", BuildSkiaColorToBrushConverter);
            resources.AddDeferred("UInt16ToBorderThicknessPreviewConverter", BuildUInt16ToBorderThicknessPreviewConverter);
            resources.AddDeferred("BoolToFontStyleConverter", BuildBoolToFontStyleConverter);
            resources.AddDeferred("BoolToFontWeightConverter", BuildBoolToFontWeightConverter);
            resources.AddDeferred("StringToFontFamilyConverter", BuildStringToFontFamilyConverter);
            resources.AddDeferred("TransparencyPercentageToOpacityConverter", BuildTransparencyPercentageToOpacityConverter);
            Resources = resources;

            Styles.Add(new Style(x => x.OfType<RadioButton>().Class("ButtonTypeSelector"))
            {
                Setters =
                {
                    new Setter(WidthProperty, 44d),
                    new Setter(HeightProperty, FindStaticResource("DefaultControlHeight")),
                    new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate<RadioButton>(BuildButtonTypeSelectorTemplate))
                }
            });
            Styles.Add(new Style(x => x.OfType<RadioButton>().Class("ButtonTypeSelector").Template().OfType<Border>().Name("SelectionBorder"))
            {
                Setters =
                {
                    new Setter(Border.BackgroundProperty, new ImmutableSolidColorBrush(0x00FFFFFFu))
                }
            });
            Styles.Add(new Style(x => x.OfType<RadioButton>().Class("ButtonTypeSelector").Class(":checked").Template().OfType<Border>().Name("SelectionBorder"))
            {
                Setters =
                {
                    new Setter(Border.BackgroundProperty, this[!ToolButtonSelectionBrushProperty])
                }
            });
            Styles.Add(new Style(x => x.OfType<RadioButton>().Class("ButtonTypeSelector").Class(":pointerover").Template().OfType<Border>().Name("SelectionBorder"))
            {
                Setters =
                {
                    new Setter(Border.BackgroundProperty, FindStaticResource("S5"))
                }
            });
            Styles.Add(new Style(x => x.OfType<RadioButton>().Class("ButtonTypeSelector").Class(":disabled"))
            {
                Setters =
                {
                    new Setter(OpacityProperty, FindStaticResource("OpacityWhenDisabled"))
                }
            });
            Styles.Add(new Style(x => x.Is<ImageButton>())
            {
                Setters =
                {
                    new Setter(ImageButton.ImageWidthProperty, 18d),
                    new Setter(ImageButton.ImageHeightProperty, 22d),
                    new Setter(VerticalAlignmentProperty, VerticalAlignment.Center),
                    new Setter(ImageButton.ImageForegroundProperty, FindStaticResource("S9T1"))
                }
            });

            var matchingEnumToBool = (IValueConverter?)FindStaticResource("MatchingEnumToBoolConverter");

            var shapeTools = new ToolBar { HorizontalAlignment = HorizontalAlignment.Center };

            var selectButton = CreateShapeTypeButton("SetShapeTypeCommand", ShapeType.Selection, "Drag to select", matchingEnumToBool);
            selectButton.CommandParameter = ShapeType.Selection;
            selectButton[TemplatedControl.ForegroundProperty] = FindStaticResource("P10T1");
            selectButton.Content = CreateIconBorder(new Path
            {
                Height = 16,
                Margin = new Thickness(2, 3, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                [Path.DataProperty] = FindStaticResource("ShapeSelection"),
                Fill = new ImmutableSolidColorBrush(0xFFFFFFFFu),
                Stretch = Stretch.Uniform
            });
            shapeTools.Items.Add(selectButton);

            var manualClipButton = CreateShapeTypeButton("SetShapeTypeCommand", ShapeType.ManualClip, "Draw Manual Clip", matchingEnumToBool);
            manualClipButton.CommandParameter = ShapeType.ManualClip;
            manualClipButton.CornerRadius = new CornerRadius(3);
            var manualClipPresenter = CreateShapePresenter("ManualClipStyle", "M");
            manualClipPresenter.CornerRadius = new CornerRadius(3);
            manualClipButton.Content = manualClipPresenter;
            shapeTools.Items.Add(manualClipButton);

            var autoClipButton = CreateShapeTypeButton("SetShapeTypeCommand", ShapeType.AutoClip, "Draw Auto Clip", matchingEnumToBool);
            autoClipButton.CommandParameter = ShapeType.AutoClip;
            autoClipButton.CornerRadius = new CornerRadius(3);
            var autoClipPresenter = CreateShapePresenter("AutoClipStyle", "A");
            autoClipPresenter.CornerRadius = new CornerRadius(3);
            autoClipButton.Content = autoClipPresenter;
            shapeTools.Items.Add(autoClipButton);

            var labelButton = CreateShapeTypeButton("SetShapeTypeCommand", ShapeType.Label, "Draw Label", matchingEnumToBool);
            labelButton.CommandParameter = ShapeType.Label;
            labelButton.CornerRadius = new CornerRadius(3);
            var labelPresenter = CreateShapePresenter("LabelStyle", "L");
            labelPresenter.CornerRadius = new CornerRadius(3);
            labelPresenter.IsLabel = true;
            labelButton.Content = labelPresenter;
            shapeTools.Items.Add(labelButton);

            var shellButton = CreateShapeTypeButton("SetShapeTypeCommand", ShapeType.Shell, "Draw Shell", matchingEnumToBool);
            shellButton.CommandParameter = ShapeType.Shell;
            var shellPresenter = CreateShapePresenter("ShellStyle", "S");
            shellPresenter.IsShell = true;
            shellButton.Content = shellPresenter;
            shapeTools.Items.Add(shellButton);

            var imageButton = CreateShapeTypeButton("InsertImageCommand", ShapeType.Image, "Insert Image", matchingEnumToBool);
            imageButton[TemplatedControl.ForegroundProperty] = FindStaticResource("P10T1");
            imageButton.Content = CreateIconBorder(new Path
            {
                Width = 20,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                [Path.DataProperty] = FindStaticResource("Image"),
                [Shape.FillProperty] = FindStaticResource("IconForeground"),
                Stretch = Stretch.Uniform
            });
            shapeTools.Items.Add(imageButton);

            var courtFlyout = new CustomMenuFlyout { Placement = PlacementMode.BottomEdgeAlignedLeft };
            courtFlyout.Items.Add(CreateCourtItem("NBA", ShotChartCourt.Chart0NbaCourt, matchingEnumToBool));
            courtFlyout.Items.Add(CreateCourtItem("College", ShotChartCourt.Chart3College, matchingEnumToBool));
            courtFlyout.Items.Add(CreateCourtItem("WNBA/FIBA", ShotChartCourt.Chart1FibaCourt, matchingEnumToBool));
            courtFlyout.Items.Add(CreateCourtItem("High School", ShotChartCourt.Chart4HighSchool, matchingEnumToBool));

            var shotChartButton = new ImageToggleButton
            {
                Width = 40,
                [HeightProperty] = FindStaticResource("ToolbarHeight"),
                [ImageButton.DataProperty] = FindStaticResource("ShotChartButton"),
                ImageHeight = 24,
                ImageStretch = Stretch.UniformToFill,
                ImageWidth = 24,
                [!IsEnabledProperty] = new Binding("IsShotChartEnabled"),
                [!ImageToggleButton.IsToggledProperty] = new Binding("SelectedShapeType")
                {
                    Converter = matchingEnumToBool,
                    ConverterParameter = ShapeType.ShotChart,
                    Mode = BindingMode.OneWay
                },
                [!IsVisibleProperty] = new Binding("IsShotChartVisible"),
                [ToolTip.TipProperty] = "Draw Shot Chart",
                Flyout = courtFlyout
            };
            shotChartButton.Classes.Add("FlyoutWithIcon");
            shapeTools.Items.Add(shotChartButton);

            var shapeToolsHost = new Grid
            {
                [Grid.ColumnProperty] = 0,
                Margin = new Thickness(30, 0, 10, 0),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                [!IsVisibleProperty] = new Binding("IsEditMode")
            };
            shapeToolsHost.Children.Add(shapeTools);

            var paneTools = new ToolBar { [Grid.ColumnProperty] = 1 };

            var editButton = new ImageToggleButton
            {
                Margin = new Thickness(6, 0, 6, 0),
                Padding = new Thickness(0),
                [!Button.CommandProperty] = new Binding("ToggleEditModeCommand"),
                Content = "Edit",
                [ImageButton.DataProperty] = FindStaticResource("TagEditMode"),
                [!ImageToggleButton.IsToggledProperty] = new Binding("IsEditMode"),
                [!ToolTip.TipProperty] = new Binding("EditModeToolTip")
            };
            editButton.Classes.Add("NoBorderButton");
            paneTools.Items.Add(editButton);

            var undockButton = new ImageButton
            {
                Padding = new Thickness(8, 0, 8, 3),
                [!Button.CommandProperty] = new Binding("UndockCommand"),
                [ImageButton.DataProperty] = FindStaticResource("UndockPaneForToolbar"),
                ImageStretch = Stretch.Uniform,
                ImageWidth = 21,
                [!IsVisibleProperty] = new Binding("IsDocked"),
                [ToolTip.TipProperty] = "Undock"
            };
            undockButton.Classes.Add("PaneHeaderImageButtonStyle");
            paneTools.Items.Add(undockButton);

            var opacityBox = new ComboBox
            {
                Height = 28,
                MinWidth = 85,
                Margin = new Thickness(6, 0, 6, 0),
                VerticalAlignment = VerticalAlignment.Center,
                [!IsVisibleProperty] = new Binding("!IsDocked"),
                [!ItemsControl.ItemsSourceProperty] = new Binding("OpacityValues") { Mode = BindingMode.OneWay },
                [ToolTip.TipProperty] = "Opacity",
                [!SelectingItemsControl.SelectedItemProperty] = new Binding("SelectedOpacity") { Mode = BindingMode.TwoWay },
                ItemTemplate = new FuncDataTemplate<object>(BuildOpacityItemTemplate)
            };
            opacityBox.Classes.Add("DialogComboBoxStyle");
            paneTools.Items.Add(opacityBox);

            var pinCheckBox = new ImageCheckBox
            {
                Margin = new Thickness(4, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Stretch,
                ImageHeight = 21,
                ImageStretch = Stretch.UniformToFill,
                [!ToggleButton.IsCheckedProperty] = new Binding("IsPinned"),
                [!IsVisibleProperty] = new Binding("!IsDocked"),
                [ToolTip.TipProperty] = Strings.PinDialogToolTip
            };
            pinCheckBox.Classes.Add("PinImageCheckStyle");
            paneTools.Items.Add(pinCheckBox);

            var layoutRoot = new Grid
            {
                ColumnDefinitions = new ColumnDefinitions("*,Auto,Auto"),
                Height = 40,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Center
            };
            layoutRoot.Children.Add(shapeToolsHost);
            layoutRoot.Children.Add(paneTools);
            Content = layoutRoot;

            var nameScope = new NameScope();
            nameScope.Register("Root", this);
            NameScope.SetNameScope(this, nameScope);
            nameScope.Complete();
        }

        /// <summary>
        /// Creates a tool radio button whose checked state follows SelectedShapeType one way, so
        /// checking only comes from the view model after the bound command runs. The button is
        /// visible only in edit mode.
        /// </summary>
        private RadioButton CreateShapeTypeButton(string commandPath, ShapeType shapeType, string toolTip, IValueConverter? enumToBool)
        {
            // The command is bound by path only, so callers set CommandParameter themselves; the
            // image button is created without one.
            var button = new RadioButton
            {
                [!Button.CommandProperty] = new Binding(commandPath),
                [!ToggleButton.IsCheckedProperty] = new Binding("SelectedShapeType")
                {
                    Converter = enumToBool,
                    ConverterParameter = shapeType,
                    Mode = BindingMode.OneWay
                },
                [!IsVisibleProperty] = new Binding("IsEditMode"),
                [ToolTip.TipProperty] = toolTip
            };
            // This class is what the ButtonTypeSelector styles in InitializeComponent match,
            // giving the button its size, template and selection background.
            button.Classes.Add("ButtonTypeSelector");
            return button;
        }

        /// <summary>
        /// Wraps an icon path in a padded box with a one-pixel grey border on the P9 background;
        /// the select and image tool buttons use it as their content.
        /// </summary>
        private Border CreateIconBorder(Path icon)
        {
            return new Border
            {
                Padding = new Thickness(2),
                [Border.BackgroundProperty] = FindStaticResource("P9"),
                BorderBrush = new ImmutableSolidColorBrush(0xFFA9A9A9u),
                BorderThickness = new Thickness(1),
                Child = icon
            };
        }

        /// <summary>
        /// The presenter's DataContext is rebound to the named style object, so every binding below
        /// is resolved against that style rather than against the header's view model.
        /// </summary>
        private ButtonShapePresenter CreateShapePresenter(string stylePath, string content)
        {
            // Looked up once and shared by the Fill, BorderColor and Color bindings; if the key is
            // missing, those bindings run without a converter.
            var colorToBrush = (IValueConverter?)FindStaticResource("SkiaColorToBrushConverter");

            // Each presenter previews its tool's style: fill, border, font and text colour come
            // from that style object, and the content is the short letter passed in by the caller.
            return new ButtonShapePresenter
            {
                [!DataContextProperty] = new Binding(stylePath),
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                [!TemplatedControl.BackgroundProperty] = new Binding("Fill") { Converter = colorToBrush },
                [!TemplatedControl.BorderBrushProperty] = new Binding("BorderColor") { Converter = colorToBrush },
                [!ButtonShapePresenter.BorderOpacityProperty] = new Binding("BorderColorTransparency")
                {
                    Converter = (IValueConverter?)FindStaticResource("TransparencyPercentageToOpacityConverter")
                },
                [!TemplatedControl.BorderThicknessProperty] = new Binding("BorderThickness")
                {
                    Converter = (IValueConverter?)FindStaticResource("UInt16ToBorderThicknessPreviewConverter")
                },
                Content = content,
                [!TemplatedControl.FontFamilyProperty] = new Binding("FamilyName")
                {
                    Converter = (IValueConverter?)FindStaticResource("StringToFontFamilyConverter")
                },
                [!TemplatedControl.FontStyleProperty] = new Binding("IsItalic")
                {
                    Converter = (IValueConverter?)FindStaticResource("BoolToFontStyleConverter")
                },
                [!TemplatedControl.FontWeightProperty] = new Binding("IsBold")
                {
                    Converter = (IValueConverter?)FindStaticResource("BoolToFontWeightConverter")
                },
                [!TemplatedControl.ForegroundProperty] = new Binding("Color") { Converter = colorToBrush },
                [!ButtonShapePresenter.IsUnderlineProperty] = new Binding("IsUnderline")
            };
        }

        /// <summary>
        /// The command parameter and the checked-state comparison both use the same court, so the
        /// checked item tracks SelectedShotChartCourt.
        /// </summary>
        private MenuItem CreateCourtItem(string header, ShotChartCourt court, IValueConverter? enumToBool)
        {
            // The check binding is one way, so clicking an item does not itself set
            // SelectedShotChartCourt; only the command can change it.
            return new MenuItem
            {
                Header = header,
                [!MenuItem.CommandProperty] = new Binding("SetShotChartCourtCommand"),
                CommandParameter = court,
                [!MenuItem.IsCheckedProperty] = new Binding("SelectedShotChartCourt")
                {
                    Converter = enumToBool,
                    ConverterParameter = court,
                    Mode = BindingMode.OneWay
                }
            };
        }

        /// <summary>
        /// Looks in this control's resources and its ancestors first, then falls back to the
        /// application resources. Returns null when the key exists in neither, or when there is no
        /// current application.
        /// </summary>
        private object? FindStaticResource(string key)
        {
            // If the header is not yet part of a tree, only its own Resources are searched here.
            if (this.TryFindResource(key, out var value))
            {
                return value;
            }

            // The IValueConverter? casts at the call sites accept this null, leaving those
            // bindings without a converter.
            return Application.Current?.FindResource(key);
        }
    }
}
