/*
 * Internal contract for a timeline row element that can set row-only selection.
 */
namespace Pelberia.Editor.ViewModel.Panels;

internal interface IRowTimelineElement
{
    void SelectRowOnly(bool value);
}
