/*
 * Avalonia data templates pick which control to build for a view model. The dictionary-based
 * selectors derive a key from the data and look up a template registered under that key. The menu
 * selector chooses between a shape menu template and a non-shape menu template by the view model's
 * type.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Pelberia.Client.Controls.TextOverlay.ViewModels;
using Pelberia.Client.Controls.TextOverlay.ViewModels.Enums;
using Pelberia.Client.Skia.Primitives;

namespace Pelberia.Client.Controls.TextOverlay.Avalonia.TemplateSelectors;

public abstract class DictionaryTemplateSelector<TKey, TData> : IDataTemplate
{
    protected abstract Func<TData, TKey> KeySelector { get; }

    /// <summary>
    /// Build casts the data to TData and looks up its key. An unregistered key falls back to an
    /// empty DataTemplate. The cast throws for other types, so Match is what keeps wrong data out.
    /// </summary>
    public Control Build(object data) =>
        (Templates.TryGetValue(KeySelector((TData)data), out var template)
            ? template
            : new global::Avalonia.Markup.Xaml.Templates.DataTemplate())
        .Build(data);

    /// <summary>
    /// The Content attribute lets XAML child elements fill this dictionary directly.
    /// </summary>
    [global::Avalonia.Metadata.Content]
    public IDictionary<TKey, IDataTemplate> Templates { get; } = new Dictionary<TKey, IDataTemplate>();

    public bool Match(object data) => data is TData;
}

public class FreeHandMenuIconTemplateSelector : DictionaryTemplateSelector<ShapeType, ShapeType>
{
    /// <summary>
    /// The shape type is used as its own key.
    /// </summary>
    protected override Func<ShapeType, ShapeType> KeySelector => type => type;
}

public class MenuTemplateSelector : IDataTemplate
{
    public IDataTemplate? ShapeMenuTemplate { get; set; }
    public IDataTemplate? NonShapeMenuTemplate { get; set; }

    /// <summary>
    /// Shape menu view models get ShapeMenuTemplate, and every other menu gets
    /// NonShapeMenuTemplate.
    /// </summary>
    public Control Build(object data) =>
        (data is TextOverlayShapeMenuViewModel)
            ? ShapeMenuTemplate.Build(data)
            : NonShapeMenuTemplate.Build(data);

    public bool Match(object data) => data is TextOverlayMenuViewModel;
}

public class MenuContentTemplateSelector : DictionaryTemplateSelector<MenuKind, TextOverlayMenuViewModel>
{
    /// <summary>
    /// Menu content and menu icons are both keyed by the menu's Kind, each through its own template
    /// set.
    /// </summary>
    protected override Func<TextOverlayMenuViewModel, MenuKind> KeySelector => menu => menu.Kind;
}

public class MenuIconTemplateSelector : DictionaryTemplateSelector<MenuKind, TextOverlayMenuViewModel>
{
    protected override Func<TextOverlayMenuViewModel, MenuKind> KeySelector => menu => menu.Kind;
}
