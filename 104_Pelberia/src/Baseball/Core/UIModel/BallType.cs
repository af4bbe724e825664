/*
 * Names the pitch kinds used by the baseball UI model.
 */
namespace Pelberia.Baseball.Core.UIModel {
    public enum BallType {
        Fastball,
        Curveball,
        FastballFoul,
        Slider
    }
}
