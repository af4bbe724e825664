using BelvoTo.ContentSystem;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTo.Synergy.Shared.WristMenu
{
    /// <summary>What a button of the wrist menu does when pressed.</summary>
    public enum WristFunction
    {
        None,
        OpenGroup,
        CloseGroup,
        Exit,
        Save,
        Content,
        Equipment,
        ParticipantList,
        EnvironmentList,
        SpaceReport,
        AttentionPing,
        CaptureImage,
        Text,
        Measurement,
        SwapToCentimetres,
        SwapToInches,
        WebBrowser,
        TipsAndTricks,
        PenColor,
        Board,
        Eraser,
        MuteAllOthers,
        Allow3DDrawing,
        Disallow3DDrawing,
        ProcedurePanel,
        ProcedureRepeatSpeak,
        ProcedurePreviousOperation,
        ProcedureNextOperation,
        BeaconStandard,
        BeaconArrow,
        BeaconCircle,
        BeaconDeleteAll,
        VideoCallStart,
        VideoCallStop,
    }

    /// <summary>
    /// A button of the wrist menu: its function, and what the function needs (the content type
    /// of a content button, a pen's colour, a measurement's axis, the group a button opens).
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class WristButton : MonoBehaviour
    {
        [SerializeField] private WristFunction _function;
        [SerializeField] private ContentType _contentType = ContentType.Model;
        [SerializeField] private int _colorIndex;
        [SerializeField] private MeasurementAxisLock _axisLock;
        [SerializeField] private WristMenuGroup _group;

        public Button Button => GetComponent<Button>();

        public WristFunction Function => _function;
        public ContentType ContentType => _contentType;
        public int ColorIndex => _colorIndex;
        public MeasurementAxisLock AxisLock => _axisLock;
        public WristMenuGroup Group => _group;
    }
}
