/*
 * Names the contexts a data filter can work in; None is the default value.
 */
namespace Pelberia.Baseball.Model.DataFilters
{
    public enum DataFilterMode
    {
        None,
        MultiGame,
        DataPanel,
        MultiPractice
    }
}
