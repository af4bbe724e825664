/*
 * Rejects a hotkey already used by the action configuration of an unselected shape, checked
 * against the shape list that Setup stores, so Setup must run before Validate.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Client.Skia.Shapes.Interfaces;
using Pelberia.Client.Skia.Services;
using Pelberia.Client.Skia.Shapes.ViewModels;

namespace Pelberia.Client.Controls.Tagging.ViewModels;

public class InternalHotkeyValidator : IHotKeyValidator
{
    private IEnumerable<IShape> _shapes;

    public void Setup(IEnumerable<IShape> shapes)
    {
        _shapes = shapes;
    }

    public virtual bool Validate(HotKey hotKey, out string? error)
    {
        error = null;
        if (hotKey.IsNone)
        {
            return true;
        }

        // Selected shapes are skipped, so shapes being edited are never counted against
        // themselves.
        if (_shapes.Where(s => !s.IsSelected).Select(s => s.Configuration).OfType<IShapeActionConfiguration>().Any(c => !c.Hotkey.IsNone && c.Hotkey == hotKey))
        {
            error = "already assigned";
        }

        return error == null;
    }
}
