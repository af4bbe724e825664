/*
 * Hosts the main view inside a ScrollViewer and keeps the view from shrinking below 1200 by 800.
 * On every arrange pass the view is sized explicitly: to the client size where that is large
 * enough, or else to the minimum with scrolling enabled in that direction. When only one direction
 * scrolls, the other dimension is reduced by the scroll bar's thickness, which is read from the
 * visual tree and cached once known. On Windows, each launch context value from the application
 * state provider brings the window to the front.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.Media;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.InteropServices;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Serilog;
using Splat;
using TelvaRia.App.Utilities;
using TelvaRia.Core.StateProviders;
using TelvaRia.Model.Extensions;

namespace TelvaRia.App;

public class MainWindow : Window
{
    private const int _initialWidth = 1420;
    private const int _initialHeight = 800;
    
    /// <summary>
    /// Minimum width required to prevent a visual overlay on the buttons. Use case: when differental play template is opened
    /// </summary>
    private const int _minimumWidth = 1200;

    /// <summary>
    /// Minimum height required to prevent a visual overlay on the buttons. Use case: when differental play template is opened
    /// </summary>
    private const int _minimumHeight = 800;
    
    /// <summary>
    /// Null until the scroll bar has a measured size, then set once by the properties below.
    /// </summary>
    private double? _verticalScrollBarWidth;
    private double? _horizontalScrollBarHeight;
    private UserControl _mainView;
    private ScrollViewer _scrollViewer;

    public MainWindow()
    {
        Pelberia.Controls.ToolTipHack.InitHack(this);
        InitializeComponent();

        Title = AppVersion.Current.ToVersionTitle();

        Width = _initialWidth;
        Height = _initialHeight;
        _mainView = this.FindControl<UserControl>("MainView");
        _scrollViewer = this.FindControl<ScrollViewer>("ScrollViewer");

        Locator.Current
            .GetService<IApplicationStateProvider>()
            .LaunchContext
            .AsObservable(this)
            .Where(_ => RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            .SubscribeDispatched(_ =>
            {
                ActivateWindow();
            }, DispatcherPriority.Normal, true);
    }

    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }
    
    private double VerticalScrollBarWidth
    {
        get
        {
            if (_verticalScrollBarWidth.HasValue)
            {
                return _verticalScrollBarWidth.Value;
            }

            var verticalScrollBar = VisualTreeHelper.FindVisualNode<ScrollBar>(_scrollViewer, "verticalScrollBar");
            // A missing bar or a NaN (unset) Width returns 0 without caching, so a later call
            // looks again.
            if (verticalScrollBar == null || double.IsNaN(verticalScrollBar.Width))
            {
                return 0;
            }

            _verticalScrollBarWidth = verticalScrollBar.Width;
            return verticalScrollBar.Width;
        }
    }

    private double HorizontalScrollBarHeight
    {
        get
        {
            if (_horizontalScrollBarHeight.HasValue)
            {
                return _horizontalScrollBarHeight.Value;
            }

            var horizontalScrollBar = VisualTreeHelper.FindVisualNode<ScrollBar>(_scrollViewer, "horizontalScrollBar");
            // As in the vertical case, 0 is returned without caching until the bar has a set
            // Height.
            if (horizontalScrollBar == null || double.IsNaN(horizontalScrollBar.Height))
            {
                return 0;
            }

            _horizontalScrollBarHeight = horizontalScrollBar.Height;
            return horizontalScrollBar.Height;
        }
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        // Sizes the main view before the base arrange, so this pass lays out with the new sizes.
        AdjustScrollableContent();
        return base.ArrangeOverride(finalSize);
    }

    /// <summary>
    /// Example: a 1000 by 900 client gets width 1200 with horizontal scrolling and height 900 with
    /// vertical scrolling disabled, and the second check below then trims the height by the
    /// horizontal bar, e.g. to 888 with a 12-pixel bar. At 1000 by 600 both directions scroll at
    /// 1200 by 800 and nothing is trimmed.
    /// </summary>
    private void AdjustScrollableContent()
    {
        //Includes both ScrollBars that could appear or not.
        if (ClientSize.Width < _minimumWidth)
        {
            _mainView.Width = _minimumWidth;
            _scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
        }
        else
        {
            _mainView.Width = ClientSize.Width;
            _scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
        }

        if (ClientSize.Height < _minimumHeight)
        {
            _mainView.Height = _minimumHeight;
            _scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }
        else
        {
            _mainView.Height = ClientSize.Height;
            _scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
        }

        //Check if there is enough space for vertical scroll bar to show up
        if (_scrollViewer.VerticalScrollBarVisibility != ScrollBarVisibility.Disabled &&
            _scrollViewer.HorizontalScrollBarVisibility == ScrollBarVisibility.Disabled)
        {
            // With vertical scrolling alone, narrow the view by the bar's width so the view plus
            // the bar fits the client width.
            _mainView.Width -= VerticalScrollBarWidth;
        }

        //Check if there is enough space for horizontal scroll bar to show up
        if (_scrollViewer.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled &&
            _scrollViewer.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled)
        {
            _mainView.Height -= HorizontalScrollBarHeight;
        }
    }

    private void ActivateWindow()
    {
        try
        {
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
            // Topmost plus Activate raises the window above others, and the finally block resets
            // Topmost even on failure, so the window never stays always on top.
            Topmost = true;
            Activate();
        }
        catch (Exception e)
        {
            Log.Error(e, "Unable to activate window.");
        }
        finally
        {
            Topmost = false;
        }
    }
}
