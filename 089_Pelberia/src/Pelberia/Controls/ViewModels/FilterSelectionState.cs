/*
 * Three-way filter choice; None is 0, the default value.
 */
namespace Pelberia.Controls.ViewModels
{
    public enum FilterSelectionState
    {
        None = 0,
        Included = 1,
        Excluded = 2
    }   
}
