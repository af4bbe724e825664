/*
 * Hosts a live video preview, or a placeholder chosen from three cases, inside the template's
 * "PART_ContentHost" presenter. Changes to the URL, audio URL, ShowPreview or IsPreviewAvailable
 * properties all funnel into RefreshContent. RefreshContent and the close on detach share one
 * semaphore, so a refresh and a close never overlap. The player's position, duration and playing
 * state are forwarded as read-only-style direct properties. Seeking goes through the Position
 * setter. Once the control leaves the visual tree the player is disposed and set to null, and
 * later refreshes no longer load anything.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.VisualTree;
using ReactiveUI;
using Serilog;
using Pelberia.VideoPlayer.Core;
using Pelberia.VideoPlayer.FFME.Avalonia;

namespace Pelberia.Editor.View.Controls
{
	/// <summary>
	/// Needs a template with a ContentPresenter named "PART_ContentHost". Until that template is
	/// applied, RefreshContentCore returns without doing anything.
	/// </summary>
	internal class LivePreview : TemplatedControl
	{
		public static readonly StyledProperty<string> PreviewUrlProperty = AvaloniaProperty.Register<LivePreview, string>(nameof(PreviewUrl));
		public static readonly StyledProperty<string> PreviewAudioUrlProperty = AvaloniaProperty.Register<LivePreview, string>(nameof(PreviewAudioUrl));
		/// <summary>
		/// Defaults to true and binds two-way, so a binding can both drive and receive it.
		/// </summary>
		public static readonly StyledProperty<bool> ShowPreviewProperty = AvaloniaProperty.Register<LivePreview, bool>(nameof(ShowPreview), defaultValue: true, defaultBindingMode: BindingMode.TwoWay);
		public static readonly StyledProperty<bool> IsPreviewAvailableProperty = AvaloniaProperty.Register<LivePreview, bool>(nameof(IsPreviewAvailable), defaultValue: true);
		public static readonly StyledProperty<bool> PlayAudioProperty = AvaloniaProperty.Register<LivePreview, bool>(nameof(PlayAudio), defaultValue: true, defaultBindingMode: BindingMode.TwoWay);
		public static readonly StyledProperty<object?> PreviewUrlEmptyContentProperty = AvaloniaProperty.Register<LivePreview, object?>(nameof(PreviewUrlEmptyContent));
		public static readonly StyledProperty<DataTemplate?> PreviewUrlEmptyContentTemplateProperty = AvaloniaProperty.Register<LivePreview, DataTemplate?>(nameof(PreviewUrlEmptyContentTemplate));
		public static readonly StyledProperty<object?> PreviewDisabledContentProperty = AvaloniaProperty.Register<LivePreview, object?>(nameof(PreviewDisabledContent));
		public static readonly StyledProperty<DataTemplate?> PreviewDisabledContentTemplateProperty = AvaloniaProperty.Register<LivePreview, DataTemplate?>(nameof(PreviewDisabledContentTemplate));
		public static readonly StyledProperty<object?> PreviewNotAvailableContentProperty = AvaloniaProperty.Register<LivePreview, object?>(nameof(PreviewNotAvailableContent));
		public static readonly StyledProperty<DataTemplate?> PreviewNotAvailableContentTemplateProperty = AvaloniaProperty.Register<LivePreview, DataTemplate?>(nameof(PreviewNotAvailableContentTemplate));
		public static readonly DirectProperty<LivePreview, double> PositionProperty = AvaloniaProperty.RegisterDirect<LivePreview, double>(nameof(Position), o => o.Position, (o, v) => o.Position = v);
		public static readonly DirectProperty<LivePreview, bool> IsPlayingProperty = AvaloniaProperty.RegisterDirect<LivePreview, bool>(nameof(IsPlaying), o => o.IsPlaying, (o, v) => o.IsPlaying = v);
		public static readonly DirectProperty<LivePreview, double> DurationProperty = AvaloniaProperty.RegisterDirect<LivePreview, double>(nameof(Duration), o => o.Duration, (o, v) => o.Duration = v);

		/// <summary>
		/// Created in the constructor and disposed and nulled on detach. Members that read it after
		/// that either fall back through "?." or are skipped by a null check.
		/// </summary>
		private FFMEVideoPlayerAvalonia? _player;
		private ContentPresenter? _contentPresenter;
		/// <summary>
		/// Has a count of 1, so at most one RefreshContent or detach close runs at a time. Later
		/// calls wait asynchronously rather than being dropped.
		/// </summary>
		private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);

		static LivePreview()
		{
			PreviewUrlProperty.Changed.AddClassHandler<LivePreview>(OnPreviewUrlChanged);
			PreviewAudioUrlProperty.Changed.AddClassHandler<LivePreview>(OnPreviewAudioUrlChanged);
			ShowPreviewProperty.Changed.AddClassHandler<LivePreview>(OnShowPreviewChanged);
			IsPreviewAvailableProperty.Changed.AddClassHandler<LivePreview>(OnIsPreviewAvailableChanged);
			PlayAudioProperty.Changed.AddClassHandler<LivePreview>(OnPlayAudioChanged);
		}

		public LivePreview()
		{
			_player = new FFMEVideoPlayerAvalonia(automaticLogging: true, hlsCaching: false);
			// The previous value isn't kept, so -1 is passed as the old value. For IsPlaying the
			// old value is taken as the negation of the new one.
			_player.WhenAnyValue(p => p.Position).Subscribe(x => RaisePropertyChanged(PositionProperty, -1d, x.TotalMilliseconds));
			_player.WhenAnyValue(p => p.Duration).Subscribe(x => RaisePropertyChanged(DurationProperty, -1d, x.TotalMilliseconds));
			_player.WhenAnyValue(p => p.IsPlaying).Subscribe(x => RaisePropertyChanged(IsPlayingProperty, !x, x));
			// Copies the initial PlayAudio value, true by default. Later changes arrive through
			// OnPlayAudioChanged.
			_player.IsMuted = !PlayAudio;
			_player.MaxVideoRenderedHeight = 576;
		}

		public double Position
		{
			// Reports milliseconds and returns 0 once the player has been disposed.
			get => _player?.Position.TotalMilliseconds ?? 0d;
			set
			{
				// Reads the current position before seeking, so the change notification carries
				// the real old value.
				var oldValue = _player!.Position.TotalMilliseconds;
				_player!.SeekTo(TimeSpan.FromMilliseconds(value));
				RaisePropertyChanged(PositionProperty, oldValue, value);
			}
		}

		/// <summary>
		/// The setter ignores its value. The real duration comes from the player, and changes are
		/// raised by the constructor's subscription.
		/// </summary>
		public double Duration
		{
			get => _player?.Duration.TotalMilliseconds ?? 0d;
			set { }
		}

		public bool IsPlaying
		{
			get => _player?.IsPlaying ?? false;
			set { }
		}

		public event EventHandler<Exception>? PreviewFailed;

		public string? PreviewUrl
		{
			get => GetValue(PreviewUrlProperty);
			set => SetValue(PreviewUrlProperty, value);
		}

		public string? PreviewAudioUrl
		{
			get => GetValue(PreviewAudioUrlProperty);
			set => SetValue(PreviewAudioUrlProperty, value);
		}

		public bool ShowPreview
		{
			get => GetValue(ShowPreviewProperty);
			set => SetValue(ShowPreviewProperty, value);
		}

		public bool IsPreviewAvailable
		{
			get => GetValue(IsPreviewAvailableProperty);
			set => SetValue(IsPreviewAvailableProperty, value);
		}

		public bool PlayAudio
		{
			get => GetValue(PlayAudioProperty);
			set => SetValue(PlayAudioProperty, value);
		}

		public object? PreviewUrlEmptyContent
		{
			get => GetValue(PreviewUrlEmptyContentProperty);
			set => SetValue(PreviewUrlEmptyContentProperty, value);
		}

		public DataTemplate? PreviewUrlEmptyContentTemplate
		{
			get => GetValue(PreviewUrlEmptyContentTemplateProperty);
			set => SetValue(PreviewUrlEmptyContentTemplateProperty, value);
		}

		public object? PreviewDisabledContent
		{
			get => GetValue(PreviewDisabledContentProperty);
			set => SetValue(PreviewDisabledContentProperty, value);
		}

		public DataTemplate? PreviewDisabledContentTemplate
		{
			get => GetValue(PreviewDisabledContentTemplateProperty);
			set => SetValue(PreviewDisabledContentTemplateProperty, value);
		}

		public object? PreviewNotAvailableContent
		{
			get => GetValue(PreviewNotAvailableContentProperty);
			set => SetValue(PreviewNotAvailableContentProperty, value);
		}

		public DataTemplate? PreviewNotAvailableContentTemplate
		{
			get => GetValue(PreviewNotAvailableContentTemplateProperty);
			set => SetValue(PreviewNotAvailableContentTemplateProperty, value);
		}

		private static void OnShowPreviewChanged(LivePreview preview, AvaloniaPropertyChangedEventArgs e)
		{
			preview.RefreshContent();
		}

		private static void OnIsPreviewAvailableChanged(LivePreview preview, AvaloniaPropertyChangedEventArgs e)
		{
			preview.RefreshContent();
		}

		/// <summary>
		/// Pauses when the player reports it is playing. Otherwise it starts playback, but only if
		/// the state isn't already Playing and no buffering is in progress.
		/// </summary>
		public async Task TogglePlayPause()
		{
			if (!_player!.IsPlaying)
			{
				// Skips Play while the player already reports Playing or is buffering, even though
				// IsPlaying is false.
				if (_player.State != Pelberia.VideoPlayer.Core.VideoState.Playing && !_player.IsBuffering)
				{
					await _player.Play();
				}

			}
			else
				await _player.Pause();
		}


		private static void OnPlayAudioChanged(LivePreview preview, AvaloniaPropertyChangedEventArgs e)
		{
			// The new value is unboxed directly, which relies on PlayAudio being a non-nullable
			// bool property.
			var playAudio = (bool)e.NewValue!;

			// After detach the player is null, so the mute change is dropped.
			if (preview._player != null)
			{
				preview._player!.IsMuted = !playAudio;
			}
		}

		private static void OnPreviewUrlChanged(LivePreview preview, AvaloniaPropertyChangedEventArgs e)
		{
			preview.RefreshContent();
		}

		private static void OnPreviewAudioUrlChanged(LivePreview preview, AvaloniaPropertyChangedEventArgs e)
		{
			preview.RefreshContent();
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			// Reload runs only while the player still exists, so nothing happens after detach.
			_player?.Reload();
		}

		protected override async void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
		{
			base.OnDetachedFromVisualTree(e);

			// Quick exit when an earlier detach has already disposed the player, avoiding a wait
			// on the semaphore.
			if (_player == null)
			{
				return;
			}

			// Waits for any running refresh to finish, so the player isn't closed while a playlist
			// is being loaded.
			await _semaphore.WaitAsync();
			try
			{
				// Checked again inside the lock, because the player may have been disposed while
				// this call was waiting.
				if (_player != null)
				{
					await _player.Close();
					_player.Dispose();
					_player = null;
				}
			}
			finally
			{
				_semaphore.Release();
			}
		}

		protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
		{
			base.OnApplyTemplate(e);
			_contentPresenter = e.NameScope.Get<ContentPresenter>("PART_ContentHost") ?? throw new InvalidOperationException("PART_ContentHost missing. It should be a ContentPresenter instance.");
			// Discarding the task is acceptable because RefreshContent catches its own exceptions
			// and reports them through PreviewFailed.
			_ = RefreshContent();
		}

		/// <summary>
		/// Serialises RefreshContentCore through the semaphore. Any exception is turned into a
		/// PreviewFailed event rather than being thrown to the caller, and the semaphore is
		/// released in every case.
		/// </summary>
		private async Task RefreshContent()
		{
			await _semaphore.WaitAsync();
			try
			{
				await RefreshContentCore();
			}
			catch (Exception e)
			{
				PreviewFailed?.Invoke(this, e);
			}
			finally
			{
				_semaphore.Release();
			}
		}

		/// <summary>
		/// The checks run in a fixed order, so the first failing condition decides which
		/// placeholder is shown. For example, with ShowPreview false and PreviewUrl empty, the
		/// disabled content appears, not the empty-URL content. Every placeholder branch also
		/// closes the player. Only when all three checks pass is the player's control shown and a
		/// one-item playlist loaded.
		/// </summary>
		private async Task RefreshContentCore()
		{
			if (_contentPresenter == null)
				return;

			if (!ShowPreview)
			{
				_contentPresenter.Content = PreviewDisabledContent;
				_contentPresenter.ContentTemplate = PreviewDisabledContentTemplate;
				await ClosePlayerIfNeeded();
				return;
			}

			if (!IsPreviewAvailable)
			{
				// Clears the presenter before assigning the placeholder, so the previous content,
				// such as the player control, is detached first.
				_contentPresenter.Content = null;
				_contentPresenter.Content = PreviewNotAvailableContent;
				_contentPresenter.ContentTemplate = PreviewNotAvailableContentTemplate;
				await ClosePlayerIfNeeded();
				return;
			}

			if (string.IsNullOrEmpty(PreviewUrl))
			{
				_contentPresenter.Content = null;
				_contentPresenter.Content = PreviewUrlEmptyContent;
				_contentPresenter.ContentTemplate = PreviewUrlEmptyContentTemplate;
				await ClosePlayerIfNeeded();
				return;
			}

			// Swaps in the player control only when it isn't already shown, so repeated refreshes
			// with a URL reload the playlist without replacing the view.
			if (_player != null && _contentPresenter.Content != _player.Control)
			{
				_contentPresenter.Content = null;
				_contentPresenter.Content = _player.Control;
				// Clearing the template lets the player control render itself instead of through a
				// leftover placeholder template.
				_contentPresenter.ClearValue(ContentPresenter.ContentTemplateProperty);
			}

			if (_player != null)
			{
				await _player.LoadPlaylist(new[]
				{
					new PlaylistItem
					{
						// Both URLs are passed through unchanged. PreviewAudioUrl may be null
						// here, since only PreviewUrl is checked.
						Uri = PreviewUrl,
						AudioPreviewUri = PreviewAudioUrl,
						AllowLivePreview = true,
						StartWithLivePreview = true,
						AutoPlay = true,
						LoadAudio = true
					}
				}, true);
			}
		}

		private async Task ClosePlayerIfNeeded()
		{
			// Closes whenever a placeholder is shown; a later refresh with a URL reloads the playlist.
			if (_player != null)
			{
				await _player.Close();
			}
		}
	}
}
