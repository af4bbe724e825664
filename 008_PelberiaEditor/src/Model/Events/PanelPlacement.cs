/*
 * Names where a panel is placed. Several members name similar places; None is 0 and is the default
 * value.
 */
namespace Pelberia.Editor.Model.Events;

public enum PanelPlacement
{
    None,
    TopLeftBottom,
    TopRight,
    BottomLeft,
    BottomRight,
    Undocked,
    All,
    Auto,
    Beta,
    Bottom,
    Center,
    ContentLeft,
    CurrentPanel,
    Cut1,
    Cut2,
    Cut3,
    Cut4,
    Disabled,
    Dynamic,
    Edit,
    Floating,
    FloatingWindow,
    Left,
    LowerLeft,
    Main,
    MainDocument,
    OnDemandLeftPanel,
    OpenInNewWindow,
    Preview,
    Right,
    ShowOnlyLivePanel,
    Sidebar,
    TheaterMode,
    Top,
    Transient,
    Unknown,
    VideoAssets
}
