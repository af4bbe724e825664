/*
 * Lists the ways a zone spray chart can be reloaded, including none.
 */
namespace Pelberia.Baseball.Core.UIModel {
    public enum ZoneSprayChartReloadMode {
        None,
        Client,
        Server,
        LoadFromServerForMultiGame
    }
}
