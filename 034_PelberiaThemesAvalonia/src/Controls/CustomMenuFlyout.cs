using System;
using System.Collections;
using System.ComponentModel;
using Avalonia;
using Avalonia.Controls;

namespace Pelberia.Themes.Avalonia.Controls;

/// <summary>
/// The menu flyout of the themed buttons (toolbar and panel header menus); it is styled through its
/// presenter classes. ItemsGenerator, when set, rebuilds the items each time the flyout opens;
/// UseCustomPopupContentHandler keeps the menu open while the pointer works in an item's custom popup content.
/// </summary>
public class CustomMenuFlyout : MenuFlyout
{
    public static readonly StyledProperty<bool> UseCustomPopupContentHandlerProperty =
        AvaloniaProperty.Register<CustomMenuFlyout, bool>(nameof(UseCustomPopupContentHandler));

    public bool UseCustomPopupContentHandler
    {
        get => GetValue(UseCustomPopupContentHandlerProperty);
        set => SetValue(UseCustomPopupContentHandlerProperty, value);
    }

    public Func<IEnumerable>? ItemsGenerator { get; set; }

    protected override void OnOpening(CancelEventArgs args)
    {
        if (ItemsGenerator != null)
        {
            Items.Clear();
            foreach (object item in ItemsGenerator())
            {
                Items.Add(item);
            }
        }
        base.OnOpening(args);
    }

    protected override Control CreatePresenter()
    {
        if (!UseCustomPopupContentHandler)
        {
            return base.CreatePresenter();
        }
        return new MenuFlyoutPresenter(new CustomPopupContentMenuInteractionHandler())
        {
            ItemsSource = Items,
            [!ItemsControl.ItemTemplateProperty] = this[!ItemTemplateProperty],
            [!ItemsControl.ItemContainerThemeProperty] = this[!ItemContainerThemeProperty],
        };
    }
}
