using System;
using Pelberia.Baseball.Core.Services;
using ReactiveUI;
using Splat;

namespace Pelberia.Controls
{
    /// <summary>
    /// The default view cache provider which will behave as we have in the past.
    /// </summary>
    public sealed class DefaultViewCacheProvider : RoutedViewHostCacheProviderBase
    {
        /// <summary>
        /// Decides for each outgoing view whether it stays in the shared view list.
        /// </summary>
        private readonly ICacheViewConfiguration _configuration;
        private IViewFor _currentView;

        /// <summary>
        /// Resolved from the Splat locator on first access, so a DefaultViewCacheProvider must be
        /// registered before Instance is read.
        /// </summary>
        private static readonly Lazy<DefaultViewCacheProvider> _instance =
            new Lazy<DefaultViewCacheProvider>(
                () => Locator.Current.GetService<DefaultViewCacheProvider>());

        /// <summary>
        /// Statically gettable instance that is configured using our default ICacheViewConfiguration.
        /// </summary>
        public static DefaultViewCacheProvider Instance => _instance.Value;

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultViewCacheProvider"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <exception cref="System.ArgumentNullException">configuration</exception>
        public DefaultViewCacheProvider(ICacheViewConfiguration configuration)
        {
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        /// <inheritdoc />
        public override IViewFor CurrentView
        {
            get => _currentView;
            set
            {
                // Setting the same view again raises no change and leaves the cache untouched.
                if (_currentView == value)
                {
                    return;
                }

                var oldView = _currentView;

                _currentView = value;

                // Raised before the old view is removed, so listeners see the new current view
                // while the old one is still in Views.
                this.RaisePropertyChanged();

                // A null old view means there was nothing shown yet, so nothing needs removing.
                if (oldView != null && !_configuration.ShouldCacheView(oldView, value))
                {
                    // If we're not caching the view, then remove it.
                    _views.Remove(oldView);
                }
            }
        }
    }
}
