/*
 * Lets an item record whether the mouse is over its matrix column or row.
 */
namespace Pelberia.Client.Controls.Timeline
{
    internal interface IMatrixIncidentViewModel
    {
        bool IsMouseOverColumn { get; set; }
        bool IsMouseOverRow { get; set; }
    }
}
