/*
 * A record for one category filter entry: the fixed non-user-defined "Category" entry, or
 * user-defined ones made by UserDefined.
 */
namespace Pelberia.Editor.ViewModel.Dialogs;

public sealed record CategoryFilterItem(string Name, bool IsUserDefined)
{
    public static CategoryFilterItem All { get; } = new CategoryFilterItem("Category", IsUserDefined: false);

    public static CategoryFilterItem UserDefined(string name) => new CategoryFilterItem(name, IsUserDefined: true);
}
