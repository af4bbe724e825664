/*
 * Builds the application's look in code. It fills the app resources with named brushes, one
 * thickness and two converters, then adds the Fluent theme, two XAML style includes and a long run
 * of selector-based styles to app.Styles. The resources are added first because the local Resource
 * lookup reads them while the setters are being built. The theme and includes are added before the
 * code-built styles, so on equal selectors the later styles take effect over the theme's.
 * CreateTemplate and NameScopeProvider let a deferred template build a fresh tree per control,
 * with its own name scope, while other service requests still go to the caller's provider.
 */
namespace Pelberia.VideoExpress.App
{
    using System;
    using Avalonia;
    using Avalonia.Media;
    using Avalonia.Styling;
    using Avalonia.Themes.Fluent;
    using Avalonia.Controls;
    using Avalonia.Controls.Presenters;
    using Avalonia.Controls.Primitives;
    using Avalonia.Controls.Shapes;
    using Avalonia.Data;
    using Avalonia.Data.Converters;
    using Avalonia.Controls.Templates;
    using Avalonia.Layout;
    using Avalonia.Markup.Xaml.Styling;
    using Avalonia.Markup.Xaml.Templates;
    using Avalonia.Markup.Xaml.XamlIl.Runtime;
    using Pelberia.Controls;
    using Pelberia.VideoExpress.App.Controls;
    using Pelberia.VideoExpress.App.Converters;
    using DataGrid = Avalonia.Controls.DataGrid;
    using DataGridCell = Avalonia.Controls.DataGridCell;

    public partial class AvaloniaApp : Avalonia.Application
    {
        /// <summary>
        /// Passed as the base URI to each StyleInclude below. The Source URIs those includes load
        /// are themselves absolute avares URIs.
        /// </summary>
        private static readonly Uri AppXamlUri = new Uri("avares://Pelberia/065_PelberiaVideoExpressApp/src/App.xaml");

        /// <summary>
        /// Must run with the finished app instance. The service provider is used only by the
        /// SearchDropDown template, which gets it through CreateTemplate.
        /// </summary>
        internal static void PopulateStyles(IServiceProvider serviceProvider, AvaloniaApp app)
        {
            // All keys are added before any style is built, because every Resource call below
            // reads from this same dictionary.
            var resources = app.Resources;
            // Parse accepts named colors as well as hex strings. Each call makes a new brush, so
            // two keys with the same color still hold separate brush objects.
            resources.Add("headerBackground", SolidColorBrush.Parse("Black"));
            resources.Add("headerForeground", SolidColorBrush.Parse("White"));
            resources.Add("dataGridBackground", SolidColorBrush.Parse("White"));
            resources.Add("dataGridBorders", SolidColorBrush.Parse("Black"));
            resources.Add("dataGridColumnHeaderBackground", SolidColorBrush.Parse("#FF1C3E6D"));
            resources.Add("dataGridColumnHeaderForeground", SolidColorBrush.Parse("White"));
            resources.Add("dataGridRowBackground", SolidColorBrush.Parse("White"));
            resources.Add("actionsBackground", SolidColorBrush.Parse("#64BEBEBE"));
            resources.Add("actionsForeground", SolidColorBrush.Parse("White"));
            resources.Add("filmExchangeForeground", SolidColorBrush.Parse("Black"));
            resources.Add("filmExchangeBackground", SolidColorBrush.Parse("WhiteSmoke"));
            resources.Add("filmExchangeTabControlBackground", SolidColorBrush.Parse("White"));
            resources.Add("imageButtonBackground", SolidColorBrush.Parse("Black"));
            resources.Add("textButtonBackground", SolidColorBrush.Parse("#FF575757"));
            resources.Add("textButtonForeground", SolidColorBrush.Parse("White"));
            resources.Add("linkButtonForeground", SolidColorBrush.Parse("CornflowerBlue"));
            resources.Add("linkButtonForegroundHighlight", SolidColorBrush.Parse("DeepSkyBlue"));
            resources.Add("largeToggleBackground", SolidColorBrush.Parse("White"));
            resources.Add("largeToggleForeground", SolidColorBrush.Parse("Black"));
            resources.Add("largeToggleCheckedBackground", SolidColorBrush.Parse("#FF1C3E6D"));
            resources.Add("largeToggleCheckedForeground", SolidColorBrush.Parse("White"));
            resources.Add("largeToggleBorder", SolidColorBrush.Parse("Black"));
            resources.Add("comboBackground", SolidColorBrush.Parse("White"));
            resources.Add("comboForeground", SolidColorBrush.Parse("Black"));
            resources.Add("helpBackground", SolidColorBrush.Parse("#596884"));
            resources.Add("bottomBarForeground", SolidColorBrush.Parse("White"));
            resources.Add("bottomBarBackground", SolidColorBrush.Parse("Black"));
            resources.Add("bottomBarMargin", new Thickness(10.0, 10.0, 10.0, 10.0));
            // The converters are stored as resources so the cell style can fetch them by key and
            // cast them to IValueConverter. One instance of each is shared by every cell.
            resources.Add("cellBorderConverter", new DataGridCellNoBorderIfNoContextConverter());
            resources.Add("cellBackgroundConverter", new DataGridCellNoBackgroundIfNoContextConverter());

            // Reads the value once, at style-build time. Each setter then holds the brush object
            // itself, not a dynamic reference, so replacing a dictionary entry later does not
            // restyle controls that are already styled.
            object Resource(string key) => resources[key];

            // The theme goes in first, so every style added after it here can override its
            // setters.
            app.Styles.Add(new FluentTheme());
            // Fixes the light variant whatever the operating system reports, which keeps the
            // hard-coded light and dark brushes above readable.
            app.RequestedThemeVariant = ThemeVariant.Light;
            // Shared control styles sit after the theme but before the DataGrid theme and the
            // code-built styles, so those can still override them.
            app.Styles.Add(new StyleInclude(AppXamlUri) { Source = new Uri("avares://Pelberia/047_Pelberia/src/Pelberia/Controls/DefaultStyles.xaml") });
            app.Styles.Add(new StyleInclude(AppXamlUri) { Source = new Uri("avares://Avalonia.Controls.DataGrid/Themes/Fluent.xaml") });

            // Is<DataGrid> also matches subclasses of DataGrid. Several selectors below use
            // OfType<DataGrid>, which matches only the exact type.
            var dataGrid = new Style(x => x.Is<DataGrid>());
            dataGrid.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Resource("dataGridBackground")));
            // With auto-generation off, each grid must declare its columns; binding an item list
            // alone shows no columns.
            dataGrid.Setters.Add(new Setter(DataGrid.AutoGenerateColumnsProperty, false));
            dataGrid.Setters.Add(new Setter(DataGrid.CanUserResizeColumnsProperty, true));
            dataGrid.Setters.Add(new Setter(DataGrid.CanUserReorderColumnsProperty, true));
            dataGrid.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch));
            dataGrid.Setters.Add(new Setter(DataGrid.RowBackgroundProperty, Resource("dataGridRowBackground")));
            dataGrid.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, 11.0));
            dataGrid.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0.0)));
            // Turns off copying selected rows to the clipboard with the keyboard shortcut.
            dataGrid.Setters.Add(new Setter(DataGrid.ClipboardCopyModeProperty, DataGridClipboardCopyMode.None));
            app.Styles.Add(dataGrid);

            // Descendant matches a header at any depth under an exact DataGrid, so headers of a
            // DataGrid subclass do not get these setters.
            var columnHeader = new Style(x => x.OfType<DataGrid>().Descendant().OfType<DataGridColumnHeader>());
            columnHeader.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Resource("dataGridColumnHeaderBackground")));
            columnHeader.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Resource("dataGridColumnHeaderForeground")));
            columnHeader.Setters.Add(new Setter(DataGridColumnHeader.AreSeparatorsVisibleProperty, true));
            columnHeader.Setters.Add(new Setter(Layoutable.HeightProperty, 30.0));
            columnHeader.Setters.Add(new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            columnHeader.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(16.0, 0.0, 16.0, 0.0)));
            app.Styles.Add(columnHeader);

            // Template() reaches into each header's own control template and matches only a
            // Rectangle named VerticalSeparator there. If that template has no part with this
            // name, the style matches nothing.
            var columnSeparator = new Style(x => x.OfType<DataGridColumnHeader>().Template().OfType<Rectangle>().Name("VerticalSeparator"));
            columnSeparator.Setters.Add(new Setter(Shape.StrokeProperty, Resource("dataGridBorders")));
            columnSeparator.Setters.Add(new Setter(Shape.StrokeThicknessProperty, 1.0));
            app.Styles.Add(columnSeparator);

            // The presenter gets the same background as the headers, so the header strip keeps one
            // color past the last column.
            var headersPresenter = new Style(x => x.OfType<DataGridColumnHeadersPresenter>());
            headersPresenter.Setters.Add(new Setter(Panel.BackgroundProperty, Resource("dataGridColumnHeaderBackground")));
            app.Styles.Add(headersPresenter);

            // Centers every TextBlock anywhere in a grid, including text inside custom cell
            // templates and headers, not just plain text columns.
            var gridText = new Style(x => x.OfType<DataGrid>().Descendant().OfType<TextBlock>());
            gridText.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Center));
            gridText.Setters.Add(new Setter(TextBlock.TextAlignmentProperty, TextAlignment.Center));
            app.Styles.Add(gridText);

            // Unlike the header selector, this uses Is<DataGrid>, so cells inside DataGrid
            // subclasses are styled too.
            var cell = new Style(x => x.Is<DataGrid>().Descendant().OfType<DataGridCell>());
            cell.Setters.Add(new Setter(Layoutable.HeightProperty, 28.0));
            // Binding to "." with a Self relative source makes the cell itself the converter's
            // input, not the cell's data context. The border thickness is therefore whatever the
            // converter derives from the cell.
            cell.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Binding(".")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.Self),
                Converter = (IValueConverter)Resource("cellBorderConverter")
            }));
            // The converter parameter is the dataGridBackground brush object read at build time,
            // handed to the converter together with the cell.
            cell.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, new Binding(".")
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.Self),
                Converter = (IValueConverter)Resource("cellBackgroundConverter"),
                ConverterParameter = Resource("dataGridBackground")
            }));
            // The template builder runs once here; the resulting template object is shared by
            // every cell this style matches.
            cell.Setters.Add(new Setter(TemplatedControl.TemplateProperty, CreateBorderedContentTemplate()));
            app.Styles.Add(cell);

            // Same selector as the first DataGrid style, added later. Its Template setter joins
            // the setters above rather than replacing them.
            var dataGridTemplate = new Style(x => x.OfType<DataGrid>());
            dataGridTemplate.Setters.Add(new Setter(TemplatedControl.TemplateProperty, CreateDataGridTemplate()));
            app.Styles.Add(dataGridTemplate);

            // Removes the border from check boxes inside cells, so the cell's own border is the
            // only line drawn.
            var cellCheckBox = new Style(x => x.OfType<DataGridCell>().Descendant().OfType<CheckBox>());
            cellCheckBox.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0.0)));
            app.Styles.Add(cellCheckBox);

            // Is<Button> also matches Button subclasses such as ToggleButton when they carry the
            // linkButton class.
            var linkButton = new Style(x => x.Is<Button>().Class("linkButton"));
            linkButton.Setters.Add(new Setter(Layoutable.MarginProperty, new Thickness(3.0)));
            linkButton.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Brush.Parse("Transparent")));
            linkButton.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Resource("linkButtonForeground")));
            linkButton.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0.0)));
            app.Styles.Add(linkButton);

            // The pointerover pseudo-class only changes the foreground. The base link style still
            // supplies the margin, transparent background and zero border.
            var linkButtonOver = new Style(x => x.Is<Button>().Class("linkButton").Class(":pointerover"));
            linkButtonOver.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Resource("linkButtonForegroundHighlight")));
            app.Styles.Add(linkButtonOver);

            // Targets the ContentPresenter inside the button's template, keeping it transparent
            // while the button is pressed.
            var linkButtonPressed = new Style(x => x.Is<Button>().Class("linkButton").Class(":pressed").Template().OfType<ContentPresenter>());
            linkButtonPressed.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, Brush.Parse("Transparent")));
            app.Styles.Add(linkButtonPressed);

            // OfType<Button> matches only the exact Button type, so a Button subclass with the
            // textButton class gets none of these setters.
            var textButton = new Style(x => x.OfType<Button>().Class("textButton"));
            textButton.Setters.Add(new Setter(Layoutable.HeightProperty, 41.0));
            textButton.Setters.Add(new Setter(Layoutable.MarginProperty, new Thickness(3.0, 10.0, 3.0, 10.0)));
            textButton.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Resource("textButtonBackground")));
            textButton.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Resource("textButtonForeground")));
            textButton.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(15.0, 2.0, 15.0, 2.0)));
            textButton.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0.0)));
            textButton.Setters.Add(new Setter(TemplatedControl.TemplateProperty, CreateTextContentTemplate()));
            app.Styles.Add(textButton);

            // Keeps the theme's template, unlike textButton, and changes only size, colors and
            // font.
            var actionButton = new Style(x => x.OfType<Button>().Class("actionButton"));
            actionButton.Setters.Add(new Setter(Layoutable.HeightProperty, 87.0));
            actionButton.Setters.Add(new Setter(Layoutable.MarginProperty, new Thickness(15.0)));
            actionButton.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Resource("actionsBackground")));
            actionButton.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Resource("actionsForeground")));
            actionButton.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0.0)));
            actionButton.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, 16.0));
            app.Styles.Add(actionButton);

            // While pressed, the presenter background stays equal to the action background, so
            // pressing does not swap the background.
            var actionButtonPressed = new Style(x => x.OfType<Button>().Class("actionButton").Class(":pressed").Template().OfType<ContentPresenter>());
            actionButtonPressed.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, Resource("actionsBackground")));
            app.Styles.Add(actionButtonPressed);

            // Is<Button> lets ToggleButtons with the gearButton class pick up this size and
            // template too; the checked style below depends on that.
            var gearButton = new Style(x => x.Is<Button>().Class("gearButton"));
            gearButton.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Resource("imageButtonBackground")));
            gearButton.Setters.Add(new Setter(Layoutable.HeightProperty, 41.0));
            gearButton.Setters.Add(new Setter(Layoutable.WidthProperty, 60.0));
            gearButton.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0.0)));
            // Click fires as soon as the pointer is pressed rather than on release.
            gearButton.Setters.Add(new Setter(Button.ClickModeProperty, ClickMode.Press));
            gearButton.Setters.Add(new Setter(TemplatedControl.TemplateProperty, CreateGearButtonTemplate()));
            app.Styles.Add(gearButton);

            // A checked gear toggle keeps the same presenter background as an unchecked one.
            var gearToggleChecked = new Style(x => x.OfType<ToggleButton>().Class("gearButton").Class(":checked").Template().OfType<ContentPresenter>());
            gearToggleChecked.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, Resource("imageButtonBackground")));
            app.Styles.Add(gearToggleChecked);

            var backButton = new Style(x => x.Is<Button>().Class("backButton"));
            backButton.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Resource("imageButtonBackground")));
            backButton.Setters.Add(new Setter(Layoutable.HeightProperty, 41.0));
            backButton.Setters.Add(new Setter(Layoutable.WidthProperty, 70.0));
            backButton.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(0.0)));
            backButton.Setters.Add(new Setter(TemplatedControl.TemplateProperty, CreateBackButtonTemplate()));
            app.Styles.Add(backButton);

            // Only swaps the template; size and colors come from the theme or from other styles.
            var imageTextButton = new Style(x => x.OfType<ImageTextButton>());
            imageTextButton.Setters.Add(new Setter(TemplatedControl.TemplateProperty, CreateImageTextButtonTemplate()));
            app.Styles.Add(imageTextButton);

            // OfType matches only the exact NoUncheckToggleButton type. These are its unchecked
            // defaults; the checked and hover styles below build on them.
            var largeToggle = new Style(x => x.OfType<NoUncheckToggleButton>());
            largeToggle.Setters.Add(new Setter(Layoutable.HeightProperty, 90.0));
            largeToggle.Setters.Add(new Setter(Layoutable.WidthProperty, 220.0));
            largeToggle.Setters.Add(new Setter(TemplatedControl.FontSizeProperty, 16.0));
            largeToggle.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, Resource("largeToggleBorder")));
            largeToggle.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(2.0)));
            largeToggle.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Resource("largeToggleBackground")));
            largeToggle.Setters.Add(new Setter(Layoutable.MarginProperty, new Thickness(20.0)));
            largeToggle.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Resource("largeToggleForeground")));
            largeToggle.Setters.Add(new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center));
            largeToggle.Setters.Add(new Setter(ContentControl.HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
            largeToggle.Setters.Add(new Setter(TemplatedControl.TemplateProperty, CreateContentPresenterTemplate()));
            app.Styles.Add(largeToggle);

            // When checked, only the foreground changes on the control itself; the background
            // change is applied to the template's presenter below.
            var largeToggleChecked = new Style(x => x.OfType<NoUncheckToggleButton>().Class(":checked"));
            largeToggleChecked.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Resource("largeToggleCheckedForeground")));
            app.Styles.Add(largeToggleChecked);

            // Sets the presenter's border brush back to the normal border, so the checked state
            // keeps the same outline.
            var largeToggleCheckedPresenter = new Style(x => x.OfType<NoUncheckToggleButton>().Class(":checked").Template().OfType<ContentPresenter>());
            largeToggleCheckedPresenter.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, Resource("largeToggleCheckedBackground")));
            largeToggleCheckedPresenter.Setters.Add(new Setter(ContentPresenter.BorderBrushProperty, Resource("largeToggleBorder")));
            app.Styles.Add(largeToggleCheckedPresenter);

            // Hovering keeps the presenter's border brush equal to the normal border.
            var largeToggleOver = new Style(x => x.OfType<NoUncheckToggleButton>().Class(":pointerover").Template().OfType<ContentPresenter>());
            largeToggleOver.Setters.Add(new Setter(ContentPresenter.BorderBrushProperty, Resource("largeToggleBorder")));
            app.Styles.Add(largeToggleOver);

            // The hover brush is created once and shared by every button that has this class.
            var hoverLight = new Style(x => x.Is<Button>().Class("hoverHighlightButtonLight").Class(":pointerover").Template().OfType<ContentPresenter>());
            hoverLight.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, new SolidColorBrush { Color = Color.FromUInt32(0x11FFFFFF) }));
            app.Styles.Add(hoverLight);

            // Start and end differ only in Y, so the gradient runs from top to bottom.
            var hoverGradient = new LinearGradientBrush
            {
                StartPoint = RelativePoint.Parse("0%,0%"),
                EndPoint = RelativePoint.Parse("0%,100%")
            };
            // The first and last stops share a color. The three inner stops all sit in the top 30%
            // of the height, so most of the change happens near the top edge.
            hoverGradient.GradientStops.Add(new GradientStop { Offset = 0.0, Color = Color.FromUInt32(0xFF444444) });
            hoverGradient.GradientStops.Add(new GradientStop { Offset = 0.1, Color = Color.FromUInt32(0xFF222222) });
            hoverGradient.GradientStops.Add(new GradientStop { Offset = 0.2, Color = Color.FromUInt32(0xFF111111) });
            hoverGradient.GradientStops.Add(new GradientStop { Offset = 0.3, Color = Color.FromUInt32(0xFF222222) });
            hoverGradient.GradientStops.Add(new GradientStop { Offset = 1.0, Color = Color.FromUInt32(0xFF444444) });
            var hover = new Style(x => x.Is<Button>().Class("hoverHighlightButton").Class(":pointerover").Template().OfType<ContentPresenter>());
            hover.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, hoverGradient));
            app.Styles.Add(hover);

            // Drop-down styling reuses the text button background and foreground pair.
            var searchDropDown = new Style(x => x.OfType<SearchDropDown>());
            searchDropDown.Setters.Add(new Setter(TemplatedControl.BorderBrushProperty, Brush.Parse("#ff707070")));
            searchDropDown.Setters.Add(new Setter(TemplatedControl.BorderThicknessProperty, new Thickness(1.0)));
            searchDropDown.Setters.Add(new Setter(TemplatedControl.PaddingProperty, new Thickness(4.0)));
            searchDropDown.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Resource("textButtonBackground")));
            searchDropDown.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Resource("textButtonForeground")));
            // Unlike the other templates, this one is deferred through CreateTemplate: the builder
            // runs for each control with a fresh name scope, and other services are forwarded to
            // the serviceProvider passed to this method.
            searchDropDown.Setters.Add(new Setter(TemplatedControl.TemplateProperty, CreateTemplate(XamlClosure_9.Build, serviceProvider)));
            app.Styles.Add(searchDropDown);

            // Items inside the drop-down go back to the plain combo colors instead of the dark
            // text button colors set on the drop-down itself.
            var searchDropDownItem = new Style(x => x.OfType<SearchDropDown>().Descendant().OfType<ComboBoxItem>());
            searchDropDownItem.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Resource("comboForeground")));
            searchDropDownItem.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Resource("comboBackground")));
            app.Styles.Add(searchDropDownItem);

            // Applies to every ComboBox, subclasses included. The class-specific styles that
            // follow are added later, so they take effect over it.
            var comboBox = new Style(x => x.Is<ComboBox>());
            comboBox.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Resource("comboBackground")));
            comboBox.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Resource("comboForeground")));
            app.Styles.Add(comboBox);

            // Combos marked teamSelectionCombo take the dark text button colors instead.
            var teamCombo = new Style(x => x.Is<ComboBox>().Class("teamSelectionCombo"));
            teamCombo.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Resource("textButtonBackground")));
            teamCombo.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Resource("textButtonForeground")));
            app.Styles.Add(teamCombo);

            // Their items return to the plain combo colors, just as the SearchDropDown items do.
            var teamComboItem = new Style(x => x.Is<ComboBox>().Class("teamSelectionCombo").Descendant().OfType<ComboBoxItem>());
            teamComboItem.Setters.Add(new Setter(TemplatedControl.ForegroundProperty, Resource("comboForeground")));
            teamComboItem.Setters.Add(new Setter(TemplatedControl.BackgroundProperty, Resource("comboBackground")));
            app.Styles.Add(teamComboItem);

            // Any checked ToggleButton under such a combo keeps its presenter background equal to
            // the combo's own background.
            var teamComboToggle = new Style(x => x.Is<ComboBox>().Class("teamSelectionCombo").Descendant().OfType<ToggleButton>().Class(":checked").Template().OfType<ContentPresenter>());
            teamComboToggle.Setters.Add(new Setter(ContentPresenter.BackgroundProperty, Resource("textButtonBackground")));
            app.Styles.Add(teamComboToggle);

            // Text marked headerText is left-aligned, vertically centered, with a wider left
            // margin than right.
            var headerText = new Style(x => x.OfType<TextBlock>().Class("headerText"));
            headerText.Setters.Add(new Setter(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Left));
            headerText.Setters.Add(new Setter(TextBlock.FontSizeProperty, 20.0));
            headerText.Setters.Add(new Setter(TextBlock.ForegroundProperty, Resource("headerForeground")));
            headerText.Setters.Add(new Setter(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center));
            headerText.Setters.Add(new Setter(Layoutable.MarginProperty, new Thickness(20.0, 10.0, 0.0, 10.0)));
            app.Styles.Add(headerText);

            // commentsText and smallCommentsText share the margin and color and differ only in
            // size and weight.
            var commentsText = new Style(x => x.OfType<TextBlock>().Class("commentsText"));
            commentsText.Setters.Add(new Setter(TextBlock.FontSizeProperty, 12.0));
            commentsText.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeight.Bold));
            commentsText.Setters.Add(new Setter(Layoutable.MarginProperty, new Thickness(2.0)));
            commentsText.Setters.Add(new Setter(TextBlock.ForegroundProperty, Resource("actionsForeground")));
            app.Styles.Add(commentsText);

            var smallCommentsText = new Style(x => x.OfType<TextBlock>().Class("smallCommentsText"));
            smallCommentsText.Setters.Add(new Setter(TextBlock.FontSizeProperty, 11.0));
            smallCommentsText.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeight.Normal));
            smallCommentsText.Setters.Add(new Setter(Layoutable.MarginProperty, new Thickness(2.0)));
            smallCommentsText.Setters.Add(new Setter(TextBlock.ForegroundProperty, Resource("actionsForeground")));
            app.Styles.Add(smallCommentsText);

            // Sets weight and color but no size, so size comes from inherited or theme values.
            var filmExchangeText = new Style(x => x.OfType<TextBlock>().Class("filmExchangeText"));
            filmExchangeText.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeight.Bold));
            filmExchangeText.Setters.Add(new Setter(TextBlock.ForegroundProperty, Resource("filmExchangeForeground")));
            app.Styles.Add(filmExchangeText);

            // Foreground set on the Grid is inherited by the text inside it. The height is fixed
            // at 80 whatever the content.
            var bottomBar = new Style(x => x.OfType<Grid>().Class("bottomBarContainer"));
            bottomBar.Setters.Add(new Setter(TextBlock.ForegroundProperty, Resource("bottomBarForeground")));
            bottomBar.Setters.Add(new Setter(Panel.BackgroundProperty, Resource("bottomBarBackground")));
            bottomBar.Setters.Add(new Setter(Layoutable.HeightProperty, 80.0));
            app.Styles.Add(bottomBar);

            // Uses the same background and foreground pair as the action buttons.
            var textView = new Style(x => x.OfType<TextViewControl>());
            textView.Setters.Add(new Setter(Panel.BackgroundProperty, Resource("actionsBackground")));
            textView.Setters.Add(new Setter(TextBlock.ForegroundProperty, Resource("actionsForeground")));
            textView.Setters.Add(new Setter(TextBlock.FontSizeProperty, 14.0));
            app.Styles.Add(textView);

            // The template calls an instance method on app each time it is applied, passing that
            // control's name scope.
            var actionsView = new Style(x => x.OfType<ActionsViewControl>());
            // The parent argument is ignored; only the name scope reaches the builder.
            actionsView.Setters.Add(new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate((parent, scope) => app.BuildActionsViewTemplate(scope))));
            app.Styles.Add(actionsView);
        }

        /// <summary>
        /// Wraps a template builder in a control template. The builder is deferred: it runs each
        /// time the template is applied, with a service provider that gives the template's name
        /// scope, so every control gets its own fresh content tree and named parts.
        /// </summary>
        private static IControlTemplate CreateTemplate(Func<IServiceProvider, object> build, IServiceProvider serviceProvider)
        {
            // The builder's result is cast to Control, so a builder returning anything else fails
            // here when the template is applied.
            return new FuncControlTemplate((parent, scope) => (Control)build(new NameScopeProvider(scope, serviceProvider)));
        }

        /// <summary>
        /// Answers requests for INameScope with the template's own scope and forwards every other
        /// service type to the given provider.
        /// </summary>
        private sealed class NameScopeProvider(INameScope scope, IServiceProvider parent) : IServiceProvider
        {
            /// <summary>
            /// With a null parent, every request other than INameScope returns null.
            /// </summary>
            public object GetService(Type serviceType) => serviceType == typeof(INameScope) ? scope : parent?.GetService(serviceType);
        }
    }
}
