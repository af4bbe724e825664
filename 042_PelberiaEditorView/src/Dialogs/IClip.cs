namespace Pelberia.Editor.View.Dialogs;

/// <summary>
/// A clip that a selection dialog holds as its chosen clip (SelectionDialog.SelectedClip); the
/// dialog only stores it, so no member of it is read here.
/// </summary>
public interface IClip
{
}
