using Pelberia.Client.Controls.Timeline;

namespace Pelberia.Editor.ViewModel.Matrix;

/// <summary>
/// A <see cref="ITimelineBridgeWithPerspectives"/> that supports gaps for event matrix.
/// </summary>
public interface IMatrixBridgeWithPerspectives
{
    /// <summary>
    /// Gets the current row <see cref="Perspective"/> of type <see cref="MatrixEditBasePerspective"/>.
    /// </summary>
    MatrixEditBasePerspective SelectedRowPerspective { get; }

    /// <summary>
    /// Sets the current row <see cref="Perspective"/> for this <see cref="IMatrixBridge"/>.
    /// </summary>
    /// <param name="skipArrange">If true, does not arrange content, but only sets the perspective.</param>
    void SetSelectedRowPerspective(MatrixEditBasePerspective perspective, bool skipArrange);

    /// <summary>
    /// Gets the current column <see cref="Perspective"/> of type <see cref="MatrixEditBasePerspective"/>.
    /// If null (which is possible), the default rows collection should be used instead of the perspective's one.
    /// </summary>
    MatrixEditBasePerspective SelectedColumnPerspective { get; }

    /// <summary>
    /// Sets the current column <see cref="Perspective"/> for this <see cref="IMatrixBridge"/>.
    /// </summary>
    /// <param name="skipArrange">If true, does not arrange content, but only sets the perspective.</param>
    void SetSelectedColumnPerspective(MatrixEditBasePerspective perspective, bool skipArrange);
}
