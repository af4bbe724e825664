/*
 * Lets a matrix node supply its own read-only tooltip text.
 */
namespace Pelberia.Editor.ViewModel.ViewModel.Panels.Matrix.Perspectives.TagBase
{
    public interface ICustomizableMatrixNodeTooltip
    {
        public string Tooltip { get; }
    }
}
