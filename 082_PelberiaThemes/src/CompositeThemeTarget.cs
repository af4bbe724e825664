using System;
using System.Linq;

namespace Pelberia.Themes
{
    /// <summary>
    /// Allows applying a theme to several theme receivers at once.
    /// </summary>
    public class CompositeThemeTarget
        : IThemeTarget
    {
        private readonly IThemeTarget[] _targets;

        /// <summary>
        /// Initializes a new instance of the CompositeThemeTarget class using the specified array of
        /// theme receivers.
        /// </summary>
        /// <param name="targets">
        /// An array of theme receivers to which changes will be applied.
        /// </param>
        public CompositeThemeTarget(params IThemeTarget[] targets)
        {
            if (targets == null)
            {
                throw new ArgumentNullException("targets");
            }

            if (targets.Length == 0)
            {
                throw new ArgumentException("Value cannot be an empty collection.", "targets");
            }

            // A null entry would otherwise only fail later with a NullReferenceException inside
            // Accept, so it is rejected here while the caller is still known.
            if (targets.Any(target => target == null))
            {
                throw new ArgumentException("Value cannot be null.", "targets");
            }

            // The caller's array is kept, not copied, so changing its elements afterwards changes
            // which receivers Accept reaches.
            _targets = targets;
        }

        /// <summary>
        /// Applies the specified theme to each of the theme receivers.
        /// </summary>
        /// <param name="theme">
        /// The theme to apply.
        /// </param>
        public void Accept(Theme theme)
        {
            if (theme == null)
            {
                throw new ArgumentNullException("theme");
            }

            // Receivers are served in array order; if one throws, the ones after it are skipped
            // and the ones before keep the theme.
            foreach (var target in _targets)
            {
                target.Accept(theme);
            }
        }
    }
}
