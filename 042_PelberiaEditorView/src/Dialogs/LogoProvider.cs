/*
 * Supplies the editor's logo objects to bindable properties that raise change notifications. The
 * constructor looks each logo up from the resource host by key, throwing if any key is missing. It
 * then subscribes to the permissions-changed event, so the about-dialog logo is swapped according
 * to the user's subscription level. The window header logo is stored as the raw resource, but
 * every read rebuilds a fresh Viewbox, Canvas and Path tree from it, because a control already
 * attached to one visual tree cannot be attached to another.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Path = Avalonia.Controls.Shapes.Path;
using ReactiveUI;
using Pelberia.Editor.Infrastructure.Events;
using Pelberia.Editor.Model.Enums;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.Model.Services.Interfaces;
using Pelberia.Themes;

namespace Pelberia.Editor.View.Dialogs
{
    public class LogoProvider : ReactiveUI.ReactiveObject, ILogoProvider
    {
        #region Fields

        private readonly IResourceHost _resourceHost;
        private readonly IScopeAccessProvider _scopeAccess;
        private object _windowHeaderLogo;
        private object _videoPlayerLogo;
        private object _aboutDialogLogo;

        #endregion

        #region Properties

        /// <summary>
        /// A control can only be parented once, so a new copy of the logo is created on each access.
        /// </summary>
        public object WindowHeaderLogo
        {
            // Each read returns a new object, so two bindings never share a control. It returns
            // null when the stored value is not a Viewbox whose child is a Canvas.
            get => CreateLogoViewBox(_windowHeaderLogo);
            set => this.RaiseAndSetIfChanged(ref _windowHeaderLogo, value);
        }
        
        public object VideoPlayerLogo
        {
            get => _videoPlayerLogo;
            set => this.RaiseAndSetIfChanged(ref _videoPlayerLogo, value);
        }
        
        public object AboutDialogLogo
        {
            get => _aboutDialogLogo;
            set => this.RaiseAndSetIfChanged(ref _aboutDialogLogo, value);
        }
        
        #endregion

        #region Private Methods

        /// <summary>
        /// Only the Viewbox's Width and Height are carried over; every other Viewbox setting on the
        /// copy keeps its default.
        /// </summary>
        private static object CreateLogoViewBox(object current)
        {
            // query main viewbox to clone logo provided from xaml
            if (current is not Viewbox { Child: Canvas logoCanvas } viewBox
                // create a clone of the shape, and surrounding view box, which haven't been parented to a visual tree yet
                || CloneLogoCanvas(logoCanvas) is not { } logoClone)
            {
                return null;
            }

            var viewBoxClone = new Viewbox
            {
                Width = viewBox.Width,
                Height = viewBox.Height,
                Child = logoClone
            };
            
            return viewBoxClone;
        }

        /// <summary>
        /// Copies only Path and nested Canvas children, recursing into nested canvases; any other
        /// child type is dropped. All paths are added before any sub-canvas, so if the source
        /// interleaved them, its paths end up drawn beneath its sub-canvases. The same Data, brush
        /// and transform objects are set on the new elements; only the controls themselves are new.
        /// </summary>
        private static Canvas CloneLogoCanvas(Canvas canvas)
        {
            // clone the logo used in application header
            var logoCanvasClone = new Canvas
            {
                Width = canvas.Width,
                Height = canvas.Height,
                RenderTransform = canvas.RenderTransform,
            };

            foreach (var pathClone in from child in canvas.Children.OfType<Path>()
                                      select new Path
                                      {
                                          Data = child.Data,
                                          Fill = child.Fill,
                                          Stroke = child.Stroke,
                                          StrokeThickness = child.StrokeThickness,
                                          RenderTransform = child.RenderTransform
                                      })
            {
                logoCanvasClone.Children.Add(pathClone);
            }

            foreach (var canvasClone in from child in canvas.Children.OfType<Canvas>()
                                        select CloneLogoCanvas(child))
            {
                if (canvasClone is not null)
                {
                    logoCanvasClone.Children.Add(canvasClone);
                }
            }

            return logoCanvasClone;
        }
        
        /// <summary>
        /// A failed lookup throws a plain Exception naming the key, so construction aborts if any
        /// of the three startup keys is absent.
        /// </summary>
        private object GetResource(string key)
        {
            if (!_resourceHost.TryGetResource(key, out var resource))
            {
                throw new Exception($"Resource not found: {key}");
            }

            return resource;
        }

        /// <summary>
        /// Unlike startup, a missing key is ignored here, and the current about logo stays as it
        /// was. Max, MaxPlus and MaxTrial share the Max template; every other level gets the
        /// standard one.
        /// </summary>
        private void OnUserContextLoaded()
        {
            // update about dialog logo based on the user's subscription level
            switch (_scopeAccess.Subscription)
            {
                case SubscriptionLevel.Max:
                case SubscriptionLevel.MaxPlus:
                case SubscriptionLevel.MaxTrial:
                    if (_resourceHost.TryGetResource("SynergyLogoAboutMaxTemplate", out var max))
                    {
                        AboutDialogLogo = max;
                    }
                    break;
                
                default:
                    if (_resourceHost.TryGetResource("SynergyLogoAboutTemplate", out var standard))
                    {
                       AboutDialogLogo = standard;
                    }
                    break;
            }
        }
        
        #endregion

        #region Constructors

        public LogoProvider(IResourceHost resourceHost, IEventManager eventManager, IScopeAccessProvider scopeAccess)
        {
            // eventManager is only used for the subscription below and is not kept in a field, so
            // it is checked on its own.
            if (eventManager is null)
            {
                throw new ArgumentNullException(nameof(eventManager));
            }

            _resourceHost = resourceHost ?? throw new ArgumentNullException(nameof(resourceHost));
            _scopeAccess = scopeAccess ?? throw new ArgumentNullException(nameof(scopeAccess));
         
            // WindowHeaderLogo keeps the raw resource here; the getter clones it on each read.
            WindowHeaderLogo = GetResource("SynergyLogoWindowHeader");
            VideoPlayerLogo = GetResource("SynergyLogoOutline");
            AboutDialogLogo = GetResource("SynergyLogoAboutTemplate");
            
            // The handler ignores the event payload and re-reads the subscription from the scope
            // access provider. It is subscribed for the UI thread, where the AboutDialogLogo
            // change notification is raised.
            eventManager.GetEvent<ApplicationPermissionsChangedEvent>().Subscribe(_ => OnUserContextLoaded(), ThreadOption.UIThread);
        }
        
        #endregion
    }
}
