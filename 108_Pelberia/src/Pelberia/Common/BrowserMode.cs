/*
 * Browser modes with implicit integer values, noted beside each; inserting or reordering members
 * changes those numbers.
 */
namespace Pelberia.Common
{
    public enum BrowserMode
    {
        Session,            // 0
        NewSpace,           // 1
        ExistingSpace,      // 2
        TemplateSpace,      // 3
        MainMenu,           // 4
        Planned,            // 5
        TrainingSpaces,     // 6
        OfflineSpace,       // 7
    }
}
