/*
 * Paste-action builder callback; isFirstAction is passed by ref, so callees can update it.
 */
namespace Pelberia.Common.JsonEditor
{
    public delegate void BuildAndRecordPasteActionDelegate(TypeInstanceTracker toList, string readyToPaste, ref bool isFirstAction);
}
