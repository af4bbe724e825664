namespace Pelberia.HeatMap.Model
{
    /// <summary>
    /// The legacy play tree's node ids (Shot.iRootNodeID, iFromRootNodeID and the comma-wrapped ids
    /// of arrPlayString) and shot type ids (Shot.iShotTypeID) that FilterHelper tests. The ids the
    /// tree states elsewhere are kept: ISO 215, P&amp;R ball handler 216, post-up 219, transition 220,
    /// the after-pass roots 233 to 237 and the ball-delivered markers 243/244 (HeatMapShotFilterHelper),
    /// runner 430 (Shot.ShotString, FiltrationShotType).
    /// </summary>
    public static class Enumeration
    {
        public enum PlayType : uint
        {
            Cut_Overall = 213,
            Handoff = 214,
            ISO_Overall = 215,
            PNR_Ball_Handler = 216,
            PNR_Roll_Man = 217,
            Off_Screen = 218,
            Post_Up = 219,
            Transition = 220,
            Spot_Up = 221,
            Offensive_Rebound = 222,
            Miscellaneous = 223,
            ISO_SpotUp = 233,
            ISO_Cut = 234,
            PNR_Roll_Man_2 = 235,
            PNR_SpotUp = 236,
            Transition_Cut = 237,
            PNR_RM_Cut = 243,
            Post_Up_Cut = 244,
        }

        public enum ShotType : uint
        {
            Hook = 406,
            Tip = 423,
            Layup = 424,
            DrivingLayup = 425,
            AlleyOop = 426,
            Dunk = 427,
            Jumper = 428,
            RunningJumper = 429,
            Runner = 430,
        }
    }
}
