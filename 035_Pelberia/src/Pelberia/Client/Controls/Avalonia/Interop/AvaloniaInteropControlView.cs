/*
 * Hosts a native Avalonia control of type T under a Skia layout View. The control sits in a
 * clipping Canvas, which is what GetControl hands to the interop layer. Rendering repositions the
 * control over the view's absolute frame whenever that frame changes. Hidden-state changes flow
 * through a subject: hiding applies at once, while showing waits 50 ms and is dropped if the view
 * is hidden again first. Subclasses must call Initialize exactly once before use.
 */
using System.Reactive.Disposables;
using VerticalAlignment = Avalonia.Layout.VerticalAlignment;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Threading;
using Pelberia.Client.Skia;
using Pelberia.Client.Skia.Interop;
using Pelberia.Client.Skia.Layout;
using ReactiveUI;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using SkiaSharp;

using View = Pelberia.Client.Skia.Layout.View;

namespace Pelberia.Client.Controls.Avalonia.Interop;

public abstract class AvaloniaInteropControlView<T> : View, INativeControlProvider where T : Control, new()
{
	private readonly Subject<bool> _hiddenChanged = new();

	private bool _initialized;
	private bool _disposed;

	/// <summary>
	/// Starts at float.MinValue on every side so the first render cannot match and always positions
	/// the control.
	/// </summary>
	protected SKRect LastControlPosition { get; set; } = new(float.MinValue, float.MinValue, float.MinValue, float.MinValue);

	protected bool IsDisposed => _disposed;
	protected Canvas ParentPanel { get; private set; }
	public T Control { get; private set; }

	protected virtual bool FocusControlWhenShown => true;

	protected void Initialize()
	{
		if (_initialized)
		{
			throw new InvalidOperationException("Control already initialized");
		}

		_initialized = true;

		Control = new T();
		ParentPanel = new Canvas
		{
			ClipToBounds = true,
			HorizontalAlignment = HorizontalAlignment.Left,
			VerticalAlignment = VerticalAlignment.Top,
		};
		ParentPanel.Children.Add(Control);

		// Switch discards a pending show timer when a new value arrives. For example, a show at 0
		// ms and a hide at 20 ms leave the control hidden.
		_hiddenChanged
			.Select(isHidden => isHidden
				? Observable.Return(isHidden)
				: Observable.Timer(TimeSpan.FromMilliseconds(50)).Select(_ => false))
			.Switch()
			.ObserveOnUI()
			.Subscribe(SetControlVisibility)
			.DisposeWith(Disposables);

		// Pushes the current Hidden state so the initial visibility matches the view.
		_hiddenChanged.OnNext(Hidden);
	}

	protected override void RenderSelf(SKCanvas canvas, SKImageInfo info) { }

	public object GetControl()
	{
		return ParentPanel;
	}

	protected virtual void PositionControl(SKRect rect)
	{
		if (_disposed || Control is null) { return; }

		Canvas.SetLeft(Control, rect.Left);
		Canvas.SetTop(Control, rect.Top);
		// Margins are subtracted so the control plus its margins fill the rect. For example, width
		// 200 with left and right margins of 4 gives 192.
		Control.Width = rect.Width - Control.Margin.Left - Control.Margin.Right;
		Control.Height = rect.Height - Control.Margin.Top - Control.Margin.Bottom;

		LastControlPosition = rect;
	}

	public override void Render(SKCanvas canvas, SKImageInfo info, RenderLayerType layerType)
	{
		if (_disposed) { return; }
		base.Render(canvas, info, layerType);

		// Skipping an unchanged frame avoids posting dispatcher work on every render.
		if (AbsoluteFrame == LastControlPosition) { return; }

		// Post to UI thread so we don't deadlock on init. //
		Dispatcher.UIThread.Post(() =>
		{
			if (_disposed) { return; }
			// AbsoluteFrame is read when the posted work runs, not captured at render time.
			PositionControl(AbsoluteFrame);
		}, DispatcherPriority.MaxValue);
	}

	protected override void OnHiddenChanged(bool isHidden)
	{
		if (_disposed) { return; }
		base.OnHiddenChanged(isHidden);
		_hiddenChanged.OnNext(isHidden);
	}

	private void SetControlVisibility(bool isHidden)
	{
		if (_disposed || Control is null || ParentPanel is null) { return; }

		if (isHidden)
		{
			Control.IsVisible = false;
		}
		else
		{
			// Positioned before it becomes visible so it never appears at a stale location.
			PositionControl(AbsoluteFrame);
			Control.IsVisible = true;
			if (FocusControlWhenShown)
			{
				Control.Focus();
			}
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && !_disposed)
		{
			_disposed = true;
			// Completing the subject ends the visibility pipeline. Later hidden changes return
			// early because _disposed is set.
			_hiddenChanged.OnCompleted();
		}

		base.Dispose(disposing);
	}
}
