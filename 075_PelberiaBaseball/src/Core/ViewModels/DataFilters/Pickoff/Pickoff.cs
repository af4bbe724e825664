/*
 * Three pickoff categories: attempts, outs and errors.
 */
namespace Pelberia.Baseball.Core.ViewModels.DataFilters.Pickoff;

public enum Pickoff
{
    PickoffAttempts,
    PickoffOuts,
    PickoffErrors,
}
