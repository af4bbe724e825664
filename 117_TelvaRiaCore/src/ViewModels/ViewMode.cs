/*
 * Lists the editing modes None, Add and Edit, with None as the zero default.
 */
using TelvaRia.Model.Utils;

namespace TelvaRia.Core.ViewModels;

public enum ViewMode
{
    None,
    Add,
    Edit
}
