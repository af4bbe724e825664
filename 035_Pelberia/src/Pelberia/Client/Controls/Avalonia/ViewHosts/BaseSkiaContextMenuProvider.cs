/*
 * Base for context menu providers of a Skia view. It holds the Grid frame the view is presented in
 * and leaves to subclasses the decision to open a menu on a right click and the building of that
 * menu. Left clicks open no menu by default.
 */
using Avalonia.Controls;
using System;
using System.Threading.Tasks;
using Pelberia.Client.Controls.Skia.ViewModels;
using Pelberia.Client.Skia.Interfaces;

namespace Pelberia.Client.Controls.Avalonia.ViewHosts
{
    public abstract class BaseSkiaContextMenuProvider : ISkiaContextMenuProvider
    {
        public Grid SkiaViewPresenterFrame { get; }

        protected BaseSkiaContextMenuProvider(Grid skiaViewPresenterFrame)
        {
            // A null frame is rejected at construction, so SkiaViewPresenterFrame is never null.
            SkiaViewPresenterFrame = skiaViewPresenterFrame ?? throw new ArgumentNullException(nameof(skiaViewPresenterFrame));
        }

        public abstract Task<Control?> GetMenuControl(MouseEventData rightClickData, object? itemHit);
        public abstract bool ShouldOpenMenuOnRightClick(MouseEventData rightClickData, out object? itemHit);

        /// <summary>
        /// By default no menu is opened on a left click.
        /// </summary>
        /// <param name="rightClickData"></param>
        /// <param name="itemHit"></param>
        /// <returns></returns>
        public virtual bool ShouldOpenMenuOnLeftClick(MouseEventData rightClickData, out object? itemHit)
        {
            itemHit = null;
            return false;
        }

        /// <summary>
        /// Does nothing by default; subclasses may override it.
        /// </summary>
        public virtual void OnContextMenuOpening(MouseEventData rightClickData, object? itemHit)
        {
        }
    }
}
