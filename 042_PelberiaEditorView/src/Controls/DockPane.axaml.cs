/*
 * Hosts one editor panel as a tab item. It exposes the header's styled properties to its template
 * and binds to a PanelBaseViewModel taken from its DataContext. When the data context changes, it
 * moves its Closed subscription to the new view model and, unless a subclass turns this off,
 * pushes that view model into its content's DataContext. Initialization replays that data context
 * change and creates a focus recognizer that calls back into TryActivate. Closing the view model
 * disposes the recognizer and unregisters the pane from app actions, and Execute turns close
 * shortcuts into the view model's CloseCommand.
 */
using Pelberia.Editor.ViewModel.Panels;
using Avalonia.Markup.Xaml;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Media;
using ReactiveUI;
using Pelberia.Client;
using Pelberia.Client.Skia.Services;
using Pelberia.Controls.Interfaces;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Services;
using Pelberia.Editor.View.Abstraction;
using Pelberia.Editor.ViewModel.Abstract;
using Pelberia.Themes.Avalonia.Controls;

namespace Pelberia.Editor.View.Controls
{
    public partial class DockPane : TabItem
    {
        /// <summary>
        /// With false nothing is loaded; the constructor always passes true.
        /// </summary>
        private void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
                AvaloniaXamlLoader.Load(this);
        }

        public static readonly StyledProperty<bool> IsHiddenInTabStripProperty =
            AvaloniaProperty.Register<DockPane, bool>(nameof(IsHiddenInTabStrip), false);

        /// <summary>
        /// Defaults to true, so a pane is closable unless it opts out.
        /// </summary>
        public static readonly StyledProperty<bool> CanUserCloseProperty =
            AvaloniaProperty.Register<DockPane, bool>(nameof(CanUserClose), true);

        public static readonly StyledProperty<bool> IsAlertProperty =
            AvaloniaProperty.Register<DockPane, bool>(nameof(IsAlert), false);

        public static readonly StyledProperty<bool> IsActivePanelGroupProperty =
            AvaloniaProperty.Register<DockPane, bool>(nameof(IsActivePanelGroup), false);

        /// <summary>
        /// Defaults to true, unlike the other flags here, which start false.
        /// </summary>
        public static readonly StyledProperty<bool> IsHeaderVisibleProperty =
            AvaloniaProperty.Register<DockPane, bool>(nameof(IsHeaderVisible), true);

        /// <summary>
        /// The default is one TitleWidthDefinition created at registration and shared by every pane
        /// that doesn't set its own value.
        /// </summary>
        public static readonly StyledProperty<TitleWidthDefinition> HeaderTitleWidthDefinitionProperty =
            AvaloniaProperty.Register<DockPane, TitleWidthDefinition>(nameof(HeaderTitleWidthDefinition), new TitleWidthDefinition());

        public static readonly StyledProperty<IDataTemplate> PaneHeaderTemplateProperty =
            AvaloniaProperty.Register<DockPane, IDataTemplate>(nameof(PaneHeaderTemplate));

        public static readonly StyledProperty<DataTemplate> HeaderAdditionalContentTemplateProperty =
            AvaloniaProperty.Register<DockPane, DataTemplate>(nameof(HeaderAdditionalContentTemplate));

        public static readonly StyledProperty<object> HeaderLeftAdditionalContentProperty =
            AvaloniaProperty.Register<DockPane, object>(nameof(HeaderLeftAdditionalContent));

        public static readonly StyledProperty<DataTemplate> HeaderLeftAdditionalContentTemplateProperty =
            AvaloniaProperty.Register<DockPane, DataTemplate>(nameof(HeaderLeftAdditionalContentTemplate));

        public static readonly StyledProperty<FontStyle> HeaderFontStyleProperty =
            AvaloniaProperty.Register<DockPane, FontStyle>(nameof(HeaderFontStyle), FontStyle.Normal);

        public static readonly StyledProperty<DockPaneType> DockPaneTypeProperty =
            AvaloniaProperty.Register<DockPane, DockPaneType>(nameof(DockPaneType));

        /// <summary>
        /// A direct property stored in _titleChangedCommand rather than in the styled value store,
        /// so styles can't set it and it has no registered default.
        /// </summary>
        public static readonly DirectProperty<DockPane, ReactiveCommand<string, Unit>> TitleChangedCommandProperty =
            AvaloniaProperty.RegisterDirect<DockPane, ReactiveCommand<string, Unit>>(
                nameof(TitleChangedCommand),
                o => o.TitleChangedCommand,
                (pane, command) => pane.TitleChangedCommand = command);

        public static readonly StyledProperty<ICommand> CloseCommandProperty =
            AvaloniaProperty.Register<DockPane, ICommand>(nameof(CloseCommand));

        public static readonly StyledProperty<string> TitleProperty =
            AvaloniaProperty.Register<DockPane, string>(nameof(Title));

        public static readonly StyledProperty<string> TitleToolTipProperty =
            AvaloniaProperty.Register<DockPane, string>(nameof(TitleToolTip));

        public static readonly StyledProperty<string> PreTitleProperty =
            AvaloniaProperty.Register<DockPane, string>(nameof(PreTitle));

        public static readonly StyledProperty<string> PostTitleProperty =
            AvaloniaProperty.Register<DockPane, string>(nameof(PostTitle));

        public static readonly StyledProperty<string> TitleIndicatorToolTipProperty =
            AvaloniaProperty.Register<DockPane, string>(nameof(TitleIndicatorToolTip));

        /// <summary>
        /// Defaults to an empty string, as Marker does, while the other string properties start as
        /// null.
        /// </summary>
        public static readonly StyledProperty<string> TitleIndicatorIconResourceNameProperty =
            AvaloniaProperty.Register<DockPane, string>(nameof(TitleIndicatorIconResourceName), string.Empty);

        public static readonly StyledProperty<string> MarkerProperty =
            AvaloniaProperty.Register<DockPane, string>(nameof(Marker), string.Empty);

        /// <summary>
        /// Defaults to true and is separate from HeaderFontStyle, which defaults to Normal.
        /// </summary>
        public static readonly StyledProperty<bool> IsItalicProperty =
            AvaloniaProperty.Register<DockPane, bool>(nameof(IsItalic), true);

        /// <summary>
        /// Holds resources that live as long as the bound view model. After OnViewModelClosed
        /// disposes it, a CompositeDisposable disposes anything added later at once.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Created in OnInitialized and owned by _disposables.
        /// </summary>
        private KeyboardFocusRecognizer _focusRecognizer;
        private ReactiveCommand<string, Unit> _titleChangedCommand;

        /// <summary>Laid out with the tab item's theme.</summary>
        protected override Type StyleKeyOverride => typeof(TabItem);

        public DockPane()
        {
            InitializeComponent(true);
            // The header's menu: the panel's context menu items.
            ContextMenu = HeaderContextMenu;
        }

        /// <summary>
        /// When a subclass returns false, OnDataContextChanged leaves the content's DataContext
        /// alone, so the content keeps whatever it inherits or binds.
        /// </summary>
        protected virtual bool FreezeViewModel => true;

        /// <summary>
        /// Set only in OnDataContextChanged. It is null whenever DataContext isn't a
        /// PanelBaseViewModel.
        /// </summary>
        public PanelBaseViewModel ViewModel { get; private set; }

        public bool IsHiddenInTabStrip
        {
            get => GetValue(IsHiddenInTabStripProperty);
            set => SetValue(IsHiddenInTabStripProperty, value);
        }

        public bool CanUserClose
        {
            get => GetValue(CanUserCloseProperty);
            set => SetValue(CanUserCloseProperty, value);
        }

        public bool IsAlert
        {
            get => GetValue(IsAlertProperty);
            set => SetValue(IsAlertProperty, value);
        }

        public bool IsActivePanelGroup
        {
            get => GetValue(IsActivePanelGroupProperty);
            set => SetValue(IsActivePanelGroupProperty, value);
        }

        public bool IsHeaderVisible
        {
            get => GetValue(IsHeaderVisibleProperty);
            set => SetValue(IsHeaderVisibleProperty, value);
        }

        public TitleWidthDefinition HeaderTitleWidthDefinition
        {
            get => GetValue(HeaderTitleWidthDefinitionProperty);
            set => SetValue(HeaderTitleWidthDefinitionProperty, value);
        }

        public IDataTemplate PaneHeaderTemplate
        {
            get => GetValue(PaneHeaderTemplateProperty);
            set => SetValue(PaneHeaderTemplateProperty, value);
        }

        public DataTemplate HeaderAdditionalContentTemplate
        {
            get => GetValue(HeaderAdditionalContentTemplateProperty);
            set => SetValue(HeaderAdditionalContentTemplateProperty, value);
        }

        public object HeaderLeftAdditionalContent
        {
            get => GetValue(HeaderLeftAdditionalContentProperty);
            set => SetValue(HeaderLeftAdditionalContentProperty, value);
        }

        public DataTemplate HeaderLeftAdditionalContentTemplate
        {
            get => GetValue(HeaderLeftAdditionalContentTemplateProperty);
            set => SetValue(HeaderLeftAdditionalContentTemplateProperty, value);
        }

        public FontStyle HeaderFontStyle
        {
            get => GetValue(HeaderFontStyleProperty);
            set => SetValue(HeaderFontStyleProperty, value);
        }

        public DockPaneType DockPaneType
        {
            get => GetValue(DockPaneTypeProperty);
            set => SetValue(DockPaneTypeProperty, value);
        }

        public ReactiveCommand<string, Unit> TitleChangedCommand
        {
            get => _titleChangedCommand;
            // SetAndRaise stores the value and raises a property change only when the new command
            // differs from the current one.
            set => SetAndRaise(TitleChangedCommandProperty, ref _titleChangedCommand, value);
        }

        public ICommand CloseCommand
        {
            get => GetValue(CloseCommandProperty);
            set => SetValue(CloseCommandProperty, value);
        }

        public string Title
        {
            get => GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string TitleToolTip
        {
            get => GetValue(TitleToolTipProperty);
            set => SetValue(TitleToolTipProperty, value);
        }

        public string PreTitle
        {
            get => GetValue(PreTitleProperty);
            set => SetValue(PreTitleProperty, value);
        }

        public string PostTitle
        {
            get => GetValue(PostTitleProperty);
            set => SetValue(PostTitleProperty, value);
        }

        public string TitleIndicatorToolTip
        {
            get => GetValue(TitleIndicatorToolTipProperty);
            set => SetValue(TitleIndicatorToolTipProperty, value);
        }

        public string TitleIndicatorIconResourceName
        {
            get => GetValue(TitleIndicatorIconResourceNameProperty);
            set => SetValue(TitleIndicatorIconResourceNameProperty, value);
        }

        public string Marker
        {
            get => GetValue(MarkerProperty);
            set => SetValue(MarkerProperty, value);
        }

        public bool IsItalic
        {
            get => GetValue(IsItalicProperty);
            set => SetValue(IsItalicProperty, value);
        }

        /// <summary>
        /// Each read builds a new menu. The lambda reads ViewModel only when it is invoked, so the
        /// one menu assigned in the constructor follows later DataContext changes.
        /// </summary>
        public ContextMenu HeaderContextMenu =>
            new AutogeneratedContextMenu(() => ViewModel.ContextMenuItems);

        protected override void OnDataContextChanged(EventArgs e)
        {
            base.OnDataContextChanged(e);

            // OnClosed captures nothing but this control, so every delegate made from it compares
            // equal, and -= removes the one added for the previous view model.
            if (ViewModel != null)
            {
                ViewModel.Closed -= OnClosed;
            }

            // A DataContext of any other type, or null, leaves ViewModel null, and the new context
            // gets no Closed handler.
            ViewModel = DataContext as PanelBaseViewModel;

            if (ViewModel != null)
            {
                ViewModel.Closed += OnClosed;
            }

            // Pins the content to the panel's view model. If ViewModel is null, the content's
            // DataContext is set to null too.
            if (FreezeViewModel && Content is IDataContextProvider contentProvider)
            {
                contentProvider.DataContext = ViewModel;
            }

            // The sender and the bool argument are ignored; any Closed event runs the close
            // cleanup.
            void OnClosed(object sender, bool closed)
            {
                OnViewModelClosed();
            }
        }

        protected virtual void OnViewModelClosed()
        {
            // Releases the focus recognizer added in OnInitialized, along with anything else in
            // _disposables.
            _disposables.Dispose();
            // A closed pane no longer takes app actions, so its Ctrl+W does not stop a later pane's.
            if (this is IAppActionTarget target)
                DependencyResolver.TryGet<IAppActionService>()?.Unregister(target);
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Setting null and then the old value forces two change notifications, because
            // reassigning the same value would raise none. The first clears the subscription and
            // the content's context; the second runs the binding again now that Content is in
            // place.
            var dataContext = DataContext;
            DataContext = null;
            DataContext = dataContext;

            // The recognizer is given TryActivate as its callback, so activation it triggers still
            // passes the IsSelected check.
            _focusRecognizer = new KeyboardFocusRecognizer(this, TryActivate);
            _disposables.Add(_focusRecognizer);
        }

        /// <summary>
        /// Returns true only when the key was handled. Only the selected tab in the active panel
        /// group reacts, so one Ctrl+W closes one panel rather than every open pane. Each area keeps
        /// its active panel, so the group must also be the area last made active.
        /// </summary>
        public virtual bool Execute(ActionKeys action, HotKey key)
        {
            // All three must hold: the tab is in the active group, it is the selected tab there,
            // and its placement is the one ActivePanelManager last made active. If no manager
            // resolves, Placement is compared against null.
            if (!IsActivePanelGroup || !IsSelected || ViewModel.Placement != DependencyResolver.TryGet<ActivePanelManager>()?.LastActivePlacement)
            {
                return false;
            }

            // Ctrl+W, or Cmd+W where CtrlOrCmdPlatformModifierPressed reports that, closes the
            // pane on any platform. Ctrl+F4 closes it everywhere except macOS. HasFlag lets extra
            // modifiers through, so Ctrl+Shift+F4 also matches.
            if ((key.Key == Key.W && key.CtrlOrCmdPlatformModifierPressed)
                || (!PlatformHelper.IsOsx && key.Key == Key.F4 && key.Modifiers.HasFlag(ModifierKeys.Ctrl)))
            {
                // The close is started but not awaited, and true is returned once the key matches,
                // whatever the command then does.
                ViewModel.CloseCommand.ExecuteIfCanAsync();
                return true;
            }

            return false;
        }

        public void Activate()
        {
            TryActivate();
        }

        private void TryActivate()
        {
            // Unselected tabs ignore activation, so focus inside a hidden tab doesn't make its
            // panel active.
            if (!IsSelected)
            {
                return;
            }

            // With no view model bound, nothing happens.
            ViewModel?.Activate();
        }
    }
}
