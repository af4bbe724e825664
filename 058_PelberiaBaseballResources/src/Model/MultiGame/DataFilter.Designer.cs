namespace Pelberia.Baseball.Resources.Model.MultiGame {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class DataFilter {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DataFilter() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Pelberia.Baseball.Resources.Model.MultiGame.DataFilter", typeof(DataFilter).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AB {
            get {
                return ResourceManager.GetString("AB", resourceCulture);
            }
        }
        
        public static string AboveHomePlate {
            get {
                return ResourceManager.GetString("AboveHomePlate", resourceCulture);
            }
        }
        
        public static string AboveHomePlateAway {
            get {
                return ResourceManager.GetString("AboveHomePlateAway", resourceCulture);
            }
        }
        
        public static string AboveHomePlateHome {
            get {
                return ResourceManager.GetString("AboveHomePlateHome", resourceCulture);
            }
        }
        
        public static string AdvanceOnThrow {
            get {
                return ResourceManager.GetString("AdvanceOnThrow", resourceCulture);
            }
        }
        
        public static string AHP {
            get {
                return ResourceManager.GetString("AHP", resourceCulture);
            }
        }
        
        public static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        
        public static string AllBlocks {
            get {
                return ResourceManager.GetString("AllBlocks", resourceCulture);
            }
        }
        
        public static string AllBreakingBalls {
            get {
                return ResourceManager.GetString("AllBreakingBalls", resourceCulture);
            }
        }
        
        public static string AllBuntAttempts {
            get {
                return ResourceManager.GetString("AllBuntAttempts", resourceCulture);
            }
        }
        
        public static string AllBuntBIP {
            get {
                return ResourceManager.GetString("AllBuntBIP", resourceCulture);
            }
        }
        
        public static string AllExcludingUnknown {
            get {
                return ResourceManager.GetString("AllExcludingUnknown", resourceCulture);
            }
        }
        
        public static string AllExtraBaseHits {
            get {
                return ResourceManager.GetString("AllExtraBaseHits", resourceCulture);
            }
        }
        
        public static string AllFastballs {
            get {
                return ResourceManager.GetString("AllFastballs", resourceCulture);
            }
        }
        
        public static string AllFlyballs {
            get {
                return ResourceManager.GetString("AllFlyballs", resourceCulture);
            }
        }
        
        public static string AllFouls {
            get {
                return ResourceManager.GetString("AllFouls", resourceCulture);
            }
        }
        
        public static string AllHits {
            get {
                return ResourceManager.GetString("AllHits", resourceCulture);
            }
        }
        
        public static string AllHomeRuns {
            get {
                return ResourceManager.GetString("AllHomeRuns", resourceCulture);
            }
        }
        
        public static string AllInfield {
            get {
                return ResourceManager.GetString("AllInfield", resourceCulture);
            }
        }
        
        public static string AllLastPitches {
            get {
                return ResourceManager.GetString("AllLastPitches", resourceCulture);
            }
        }
        
        public static string AllOffSpeed {
            get {
                return ResourceManager.GetString("AllOffSpeed", resourceCulture);
            }
        }
        
        public static string AllOtherAttempts {
            get {
                return ResourceManager.GetString("AllOtherAttempts", resourceCulture);
            }
        }
        
        public static string AllOutfield {
            get {
                return ResourceManager.GetString("AllOutfield", resourceCulture);
            }
        }
        
        public static string AllOutfieldCenter {
            get {
                return ResourceManager.GetString("AllOutfieldCenter", resourceCulture);
            }
        }
        
        public static string AllOutfieldLeft {
            get {
                return ResourceManager.GetString("AllOutfieldLeft", resourceCulture);
            }
        }
        
        public static string AllOutfieldRight {
            get {
                return ResourceManager.GetString("AllOutfieldRight", resourceCulture);
            }
        }
        
        public static string AllOuts {
            get {
                return ResourceManager.GetString("AllOuts", resourceCulture);
            }
        }
        
        public static string AllPostseason {
            get {
                return ResourceManager.GetString("AllPostseason", resourceCulture);
            }
        }
        
        public static string AllRegularSeason {
            get {
                return ResourceManager.GetString("AllRegularSeason", resourceCulture);
            }
        }
        
        public static string AllSafe {
            get {
                return ResourceManager.GetString("AllSafe", resourceCulture);
            }
        }
        
        public static string AllSpringTraining {
            get {
                return ResourceManager.GetString("AllSpringTraining", resourceCulture);
            }
        }
        
        public static string AllStrikes {
            get {
                return ResourceManager.GetString("AllStrikes", resourceCulture);
            }
        }
        
        public static string AllSwings {
            get {
                return ResourceManager.GetString("AllSwings", resourceCulture);
            }
        }
        
        public static string AllThrows {
            get {
                return ResourceManager.GetString("AllThrows", resourceCulture);
            }
        }
        
        public static string AllXBH {
            get {
                return ResourceManager.GetString("AllXBH", resourceCulture);
            }
        }
        
        public static string AmericanLeagueCentral {
            get {
                return ResourceManager.GetString("AmericanLeagueCentral", resourceCulture);
            }
        }
        
        public static string AmericanLeagueEast {
            get {
                return ResourceManager.GetString("AmericanLeagueEast", resourceCulture);
            }
        }
        
        public static string AmericanLeagueWest {
            get {
                return ResourceManager.GetString("AmericanLeagueWest", resourceCulture);
            }
        }
        
        public static string ArmSide {
            get {
                return ResourceManager.GetString("ArmSide", resourceCulture);
            }
        }
        
        public static string AsCatcher {
            get {
                return ResourceManager.GetString("AsCatcher", resourceCulture);
            }
        }
        
        public static string AsCentralFielder {
            get {
                return ResourceManager.GetString("AsCentralFielder", resourceCulture);
            }
        }
        
        public static string AsFirstBase {
            get {
                return ResourceManager.GetString("AsFirstBase", resourceCulture);
            }
        }
        
        public static string AsINF {
            get {
                return ResourceManager.GetString("AsINF", resourceCulture);
            }
        }
        
        public static string AsLeftFielder {
            get {
                return ResourceManager.GetString("AsLeftFielder", resourceCulture);
            }
        }
        
        public static string AsLogged {
            get {
                return ResourceManager.GetString("AsLogged", resourceCulture);
            }
        }
        
        public static string AsOF {
            get {
                return ResourceManager.GetString("AsOF", resourceCulture);
            }
        }
        
        public static string AsPitcher {
            get {
                return ResourceManager.GetString("AsPitcher", resourceCulture);
            }
        }
        
        public static string AsRightFielder {
            get {
                return ResourceManager.GetString("AsRightFielder", resourceCulture);
            }
        }
        
        public static string AsSecondBase {
            get {
                return ResourceManager.GetString("AsSecondBase", resourceCulture);
            }
        }
        
        public static string AsShortStop {
            get {
                return ResourceManager.GetString("AsShortStop", resourceCulture);
            }
        }
        
        public static string AsThirdBase {
            get {
                return ResourceManager.GetString("AsThirdBase", resourceCulture);
            }
        }
        
        public static string AtDefenderComebacker {
            get {
                return ResourceManager.GetString("AtDefenderComebacker", resourceCulture);
            }
        }
        
        public static string AutoBall {
            get {
                return ResourceManager.GetString("AutoBall", resourceCulture);
            }
        }
        
        public static string AutomaticBall {
            get {
                return ResourceManager.GetString("AutomaticBall", resourceCulture);
            }
        }
        
        public static string AutomaticIBB {
            get {
                return ResourceManager.GetString("AutomaticIBB", resourceCulture);
            }
        }
        
        public static string AutoStrike {
            get {
                return ResourceManager.GetString("AutoStrike", resourceCulture);
            }
        }
        
        public static string AwayBroadcast {
            get {
                return ResourceManager.GetString("AwayBroadcast", resourceCulture);
            }
        }
        
        public static string AwayFeed1 {
            get {
                return ResourceManager.GetString("AwayFeed1", resourceCulture);
            }
        }
        
        public static string AwayFeed2 {
            get {
                return ResourceManager.GetString("AwayFeed2", resourceCulture);
            }
        }
        
        public static string AwayFeed3 {
            get {
                return ResourceManager.GetString("AwayFeed3", resourceCulture);
            }
        }
        
        public static string AwayFeed4 {
            get {
                return ResourceManager.GetString("AwayFeed4", resourceCulture);
            }
        }
        
        public static string AwayFeed5 {
            get {
                return ResourceManager.GetString("AwayFeed5", resourceCulture);
            }
        }
        
        public static string AwayFeed6 {
            get {
                return ResourceManager.GetString("AwayFeed6", resourceCulture);
            }
        }
        
        public static string BackdoorCurve {
            get {
                return ResourceManager.GetString("BackdoorCurve", resourceCulture);
            }
        }
        
        public static string Balk {
            get {
                return ResourceManager.GetString("Balk", resourceCulture);
            }
        }
        
        public static string Ball {
            get {
                return ResourceManager.GetString("Ball", resourceCulture);
            }
        }
        
        public static string BallInPlay {
            get {
                return ResourceManager.GetString("BallInPlay", resourceCulture);
            }
        }
        
        public static string Balls {
            get {
                return ResourceManager.GetString("Balls", resourceCulture);
            }
        }
        
        public static string Barehanded {
            get {
                return ResourceManager.GetString("Barehanded", resourceCulture);
            }
        }
        
        public static string Baserunner {
            get {
                return ResourceManager.GetString("Baserunner", resourceCulture);
            }
        }
        
        public static string BaserunnerMovement {
            get {
                return ResourceManager.GetString("BaserunnerMovement", resourceCulture);
            }
        }
        
        public static string Baserunners {
            get {
                return ResourceManager.GetString("Baserunners", resourceCulture);
            }
        }
        
        public static string BaserunnersAngle {
            get {
                return ResourceManager.GetString("BaserunnersAngle", resourceCulture);
            }
        }
        
        public static string BaserunnersAway {
            get {
                return ResourceManager.GetString("BaserunnersAway", resourceCulture);
            }
        }
        
        public static string BaserunnersHome {
            get {
                return ResourceManager.GetString("BaserunnersHome", resourceCulture);
            }
        }
        
        public static string Batter {
            get {
                return ResourceManager.GetString("Batter", resourceCulture);
            }
        }
        
        public static string BatterExitVelocity {
            get {
                return ResourceManager.GetString("BatterExitVelocity", resourceCulture);
            }
        }
        
        public static string BatterHands {
            get {
                return ResourceManager.GetString("BatterHands", resourceCulture);
            }
        }
        
        public static string BatterLegKick {
            get {
                return ResourceManager.GetString("BatterLegKick", resourceCulture);
            }
        }
        
        public static string BatterOutOfBox {
            get {
                return ResourceManager.GetString("BatterOutOfBox", resourceCulture);
            }
        }
        
        public static string Batters {
            get {
                return ResourceManager.GetString("Batters", resourceCulture);
            }
        }
        
        public static string BatterStride {
            get {
                return ResourceManager.GetString("BatterStride", resourceCulture);
            }
        }
        
        public static string BatterSwingResult {
            get {
                return ResourceManager.GetString("BatterSwingResult", resourceCulture);
            }
        }
        
        public static string BatterSwingType {
            get {
                return ResourceManager.GetString("BatterSwingType", resourceCulture);
            }
        }
        
        public static string BattingPractice {
            get {
                return ResourceManager.GetString("BattingPractice", resourceCulture);
            }
        }
        
        public static string BB {
            get {
                return ResourceManager.GetString("BB", resourceCulture);
            }
        }
        
        public static string BC {
            get {
                return ResourceManager.GetString("BC", resourceCulture);
            }
        }
        
        public static string Bearing {
            get {
                return ResourceManager.GetString("Bearing", resourceCulture);
            }
        }
        
        public static string BipHardness {
            get {
                return ResourceManager.GetString("BipHardness", resourceCulture);
            }
        }
        
        public static string BipOutResult {
            get {
                return ResourceManager.GetString("BipOutResult", resourceCulture);
            }
        }
        
        public static string BIPResult {
            get {
                return ResourceManager.GetString("BIPResult", resourceCulture);
            }
        }
        
        public static string BIPType {
            get {
                return ResourceManager.GetString("BIPType", resourceCulture);
            }
        }
        
        public static string BipZone {
            get {
                return ResourceManager.GetString("BipZone", resourceCulture);
            }
        }
        
        public static string BOB {
            get {
                return ResourceManager.GetString("BOB", resourceCulture);
            }
        }
        
        public static string BR {
            get {
                return ResourceManager.GetString("BR", resourceCulture);
            }
        }
        
        public static string Broadcast {
            get {
                return ResourceManager.GetString("Broadcast", resourceCulture);
            }
        }
        
        public static string BroadcastAway {
            get {
                return ResourceManager.GetString("BroadcastAway", resourceCulture);
            }
        }
        
        public static string BroadcastCF {
            get {
                return ResourceManager.GetString("BroadcastCF", resourceCulture);
            }
        }
        
        public static string BroadcastCFAway {
            get {
                return ResourceManager.GetString("BroadcastCFAway", resourceCulture);
            }
        }
        
        public static string BroadcastCFHome {
            get {
                return ResourceManager.GetString("BroadcastCFHome", resourceCulture);
            }
        }
        
        public static string BroadcastHome {
            get {
                return ResourceManager.GetString("BroadcastHome", resourceCulture);
            }
        }
        
        public static string BroadcastHomePlate {
            get {
                return ResourceManager.GetString("BroadcastHomePlate", resourceCulture);
            }
        }
        
        public static string BroadcastHomePlateAway {
            get {
                return ResourceManager.GetString("BroadcastHomePlateAway", resourceCulture);
            }
        }
        
        public static string BroadcastHomePlateHome {
            get {
                return ResourceManager.GetString("BroadcastHomePlateHome", resourceCulture);
            }
        }
        
        public static string Bullpen {
            get {
                return ResourceManager.GetString("Bullpen", resourceCulture);
            }
        }
        
        public static string Bunt {
            get {
                return ResourceManager.GetString("Bunt", resourceCulture);
            }
        }
        
        public static string BuntDragAttempt {
            get {
                return ResourceManager.GetString("BuntDragAttempt", resourceCulture);
            }
        }
        
        public static string BuntFB {
            get {
                return ResourceManager.GetString("BuntFB", resourceCulture);
            }
        }
        
        public static string BuntFlare {
            get {
                return ResourceManager.GetString("BuntFlare", resourceCulture);
            }
        }
        
        public static string BuntFlyBall {
            get {
                return ResourceManager.GetString("BuntFlyBall", resourceCulture);
            }
        }
        
        public static string BuntGB {
            get {
                return ResourceManager.GetString("BuntGB", resourceCulture);
            }
        }
        
        public static string BuntGroundBall {
            get {
                return ResourceManager.GetString("BuntGroundBall", resourceCulture);
            }
        }
        
        public static string BuntHitAttempt {
            get {
                return ResourceManager.GetString("BuntHitAttempt", resourceCulture);
            }
        }
        
        public static string BuntLD {
            get {
                return ResourceManager.GetString("BuntLD", resourceCulture);
            }
        }
        
        public static string BuntLineDrive {
            get {
                return ResourceManager.GetString("BuntLineDrive", resourceCulture);
            }
        }
        
        public static string BuntPopup {
            get {
                return ResourceManager.GetString("BuntPopup", resourceCulture);
            }
        }
        
        public static string BuntPU {
            get {
                return ResourceManager.GetString("BuntPU", resourceCulture);
            }
        }
        
        public static string BuntPushAttempt {
            get {
                return ResourceManager.GetString("BuntPushAttempt", resourceCulture);
            }
        }
        
        public static string Bunts {
            get {
                return ResourceManager.GetString("Bunts", resourceCulture);
            }
        }
        
        public static string BuntSac {
            get {
                return ResourceManager.GetString("BuntSac", resourceCulture);
            }
        }
        
        public static string BuntSacrifice {
            get {
                return ResourceManager.GetString("BuntSacrifice", resourceCulture);
            }
        }
        
        public static string BuntSacrificeAttempt {
            get {
                return ResourceManager.GetString("BuntSacrificeAttempt", resourceCulture);
            }
        }
        
        public static string BuntSqueezeAttempt {
            get {
                return ResourceManager.GetString("BuntSqueezeAttempt", resourceCulture);
            }
        }
        
        public static string CameraAngles {
            get {
                return ResourceManager.GetString("CameraAngles", resourceCulture);
            }
        }
        
        public static string Catcher {
            get {
                return ResourceManager.GetString("Catcher", resourceCulture);
            }
        }
        
        public static string CatcherBlocks {
            get {
                return ResourceManager.GetString("CatcherBlocks", resourceCulture);
            }
        }
        
        public static string CatcherPopTime {
            get {
                return ResourceManager.GetString("CatcherPopTime", resourceCulture);
            }
        }
        
        public static string Catchers {
            get {
                return ResourceManager.GetString("Catchers", resourceCulture);
            }
        }
        
        public static string CatcherThrows {
            get {
                return ResourceManager.GetString("CatcherThrows", resourceCulture);
            }
        }
        
        public static string CaughtStealing {
            get {
                return ResourceManager.GetString("CaughtStealing", resourceCulture);
            }
        }
        
        public static string CB {
            get {
                return ResourceManager.GetString("CB", resourceCulture);
            }
        }
        
        public static string CenterOfRubber {
            get {
                return ResourceManager.GetString("CenterOfRubber", resourceCulture);
            }
        }
        
        public static string CentralLeague {
            get {
                return ResourceManager.GetString("CentralLeague", resourceCulture);
            }
        }
        
        public static string CFAngle {
            get {
                return ResourceManager.GetString("CFAngle", resourceCulture);
            }
        }
        
        public static string CFAway {
            get {
                return ResourceManager.GetString("CFAway", resourceCulture);
            }
        }
        
        public static string CFHome {
            get {
                return ResourceManager.GetString("CFHome", resourceCulture);
            }
        }
        
        public static string CFPT {
            get {
                return ResourceManager.GetString("CFPT", resourceCulture);
            }
        }
        
        public static string CH {
            get {
                return ResourceManager.GetString("CH", resourceCulture);
            }
        }
        
        public static string Challenge {
            get {
                return ResourceManager.GetString("Challenge", resourceCulture);
            }
        }
        
        public static string Changeup {
            get {
                return ResourceManager.GetString("Changeup", resourceCulture);
            }
        }
        
        public static string CheckSwing {
            get {
                return ResourceManager.GetString("CheckSwing", resourceCulture);
            }
        }
        
        public static string ChokedUp {
            get {
                return ResourceManager.GetString("ChokedUp", resourceCulture);
            }
        }
        
        public static string Clips {
            get {
                return ResourceManager.GetString("Clips", resourceCulture);
            }
        }
        
        public static string Colon {
            get {
                return ResourceManager.GetString("Colon", resourceCulture);
            }
        }
        
        public static string ComingIn {
            get {
                return ResourceManager.GetString("ComingIn", resourceCulture);
            }
        }
        
        public static string Conference {
            get {
                return ResourceManager.GetString("Conference", resourceCulture);
            }
        }
        
        public static string Count {
            get {
                return ResourceManager.GetString("Count", resourceCulture);
            }
        }
        
        public static string Curveball {
            get {
                return ResourceManager.GetString("Curveball", resourceCulture);
            }
        }
        
        public static string Cutter {
            get {
                return ResourceManager.GetString("Cutter", resourceCulture);
            }
        }
        
        public static string DB {
            get {
                return ResourceManager.GetString("DB", resourceCulture);
            }
        }
        
        public static string DC {
            get {
                return ResourceManager.GetString("DC", resourceCulture);
            }
        }
        
        public static string Def {
            get {
                return ResourceManager.GetString("Def", resourceCulture);
            }
        }
        
        public static string Defense {
            get {
                return ResourceManager.GetString("Defense", resourceCulture);
            }
        }
        
        public static string DefenseAway {
            get {
                return ResourceManager.GetString("DefenseAway", resourceCulture);
            }
        }
        
        public static string DefenseHome {
            get {
                return ResourceManager.GetString("DefenseHome", resourceCulture);
            }
        }
        
        public static string DefensiveIndifference {
            get {
                return ResourceManager.GetString("DefensiveIndifference", resourceCulture);
            }
        }
        
        public static string Deflected {
            get {
                return ResourceManager.GetString("Deflected", resourceCulture);
            }
        }
        
        public static string Delimiter {
            get {
                return ResourceManager.GetString("Delimiter", resourceCulture);
            }
        }
        
        public static string DesignatedOrExtraHitterAndPlayer {
            get {
                return ResourceManager.GetString("DesignatedOrExtraHitterAndPlayer", resourceCulture);
            }
        }
        
        public static string Direction {
            get {
                return ResourceManager.GetString("Direction", resourceCulture);
            }
        }
        
        public static string Diving {
            get {
                return ResourceManager.GetString("Diving", resourceCulture);
            }
        }
        
        public static string Division {
            get {
                return ResourceManager.GetString("Division", resourceCulture);
            }
        }
        
        public static string Double {
            get {
                return ResourceManager.GetString("Double", resourceCulture);
            }
        }
        
        public static string DoubledOff {
            get {
                return ResourceManager.GetString("DoubledOff", resourceCulture);
            }
        }
        
        public static string DoublePlay {
            get {
                return ResourceManager.GetString("DoublePlay", resourceCulture);
            }
        }
        
        public static string Down {
            get {
                return ResourceManager.GetString("Down", resourceCulture);
            }
        }
        
        public static string DownAndArmSide {
            get {
                return ResourceManager.GetString("DownAndArmSide", resourceCulture);
            }
        }
        
        public static string DownAndGloveSide {
            get {
                return ResourceManager.GetString("DownAndGloveSide", resourceCulture);
            }
        }
        
        public static string DP {
            get {
                return ResourceManager.GetString("DP", resourceCulture);
            }
        }
        
        public static string DpPivot {
            get {
                return ResourceManager.GetString("DpPivot", resourceCulture);
            }
        }
        
        public static string DropBall {
            get {
                return ResourceManager.GetString("DropBall", resourceCulture);
            }
        }
        
        public static string DropCurve {
            get {
                return ResourceManager.GetString("DropCurve", resourceCulture);
            }
        }
        
        public static string E {
            get {
                return ResourceManager.GetString("E", resourceCulture);
            }
        }
        
        public static string EephusPitch {
            get {
                return ResourceManager.GetString("EephusPitch", resourceCulture);
            }
        }
        
        public static string EffectiveVelocity {
            get {
                return ResourceManager.GetString("EffectiveVelocity", resourceCulture);
            }
        }
        
        public static string EndBaserunnerLocation {
            get {
                return ResourceManager.GetString("EndBaserunnerLocation", resourceCulture);
            }
        }
        
        public static string EndBaserunnersLocation {
            get {
                return ResourceManager.GetString("EndBaserunnersLocation", resourceCulture);
            }
        }
        
        public static string EP {
            get {
                return ResourceManager.GetString("EP", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string EstimatedHitDistance {
            get {
                return ResourceManager.GetString("EstimatedHitDistance", resourceCulture);
            }
        }
        
        public static string Even {
            get {
                return ResourceManager.GetString("Even", resourceCulture);
            }
        }
        
        public static string EventTypes {
            get {
                return ResourceManager.GetString("EventTypes", resourceCulture);
            }
        }
        
        public static string ExcuseMeSwing {
            get {
                return ResourceManager.GetString("ExcuseMeSwing", resourceCulture);
            }
        }
        
        public static string ExitVelocity {
            get {
                return ResourceManager.GetString("ExitVelocity", resourceCulture);
            }
        }
        
        public static string Extension {
            get {
                return ResourceManager.GetString("Extension", resourceCulture);
            }
        }
        
        public static string FakeBunt {
            get {
                return ResourceManager.GetString("FakeBunt", resourceCulture);
            }
        }
        
        public static string Fastball {
            get {
                return ResourceManager.GetString("Fastball", resourceCulture);
            }
        }
        
        public static string FB {
            get {
                return ResourceManager.GetString("FB", resourceCulture);
            }
        }
        
        public static string FCOut {
            get {
                return ResourceManager.GetString("FCOut", resourceCulture);
            }
        }
        
        public static string FCSafe {
            get {
                return ResourceManager.GetString("FCSafe", resourceCulture);
            }
        }
        
        public static string FF {
            get {
                return ResourceManager.GetString("FF", resourceCulture);
            }
        }
        
        public static string Fielder {
            get {
                return ResourceManager.GetString("Fielder", resourceCulture);
            }
        }
        
        public static string FielderFieldingDirection {
            get {
                return ResourceManager.GetString("FielderFieldingDirection", resourceCulture);
            }
        }
        
        public static string FielderFieldingExtraEffort {
            get {
                return ResourceManager.GetString("FielderFieldingExtraEffort", resourceCulture);
            }
        }
        
        public static string FielderFieldingType {
            get {
                return ResourceManager.GetString("FielderFieldingType", resourceCulture);
            }
        }
        
        public static string FielderPosition {
            get {
                return ResourceManager.GetString("FielderPosition", resourceCulture);
            }
        }
        
        public static string Fielders {
            get {
                return ResourceManager.GetString("Fielders", resourceCulture);
            }
        }
        
        public static string FieldersChoiceOut {
            get {
                return ResourceManager.GetString("FieldersChoiceOut", resourceCulture);
            }
        }
        
        public static string FieldersChoiceSafe {
            get {
                return ResourceManager.GetString("FieldersChoiceSafe", resourceCulture);
            }
        }
        
        public static string FieldersFieldingDirection {
            get {
                return ResourceManager.GetString("FieldersFieldingDirection", resourceCulture);
            }
        }
        
        public static string FieldersFieldingExtraEffort {
            get {
                return ResourceManager.GetString("FieldersFieldingExtraEffort", resourceCulture);
            }
        }
        
        public static string FieldersFieldingType {
            get {
                return ResourceManager.GetString("FieldersFieldingType", resourceCulture);
            }
        }
        
        public static string FieldersThrowAccuracy {
            get {
                return ResourceManager.GetString("FieldersThrowAccuracy", resourceCulture);
            }
        }
        
        public static string FieldersThrowToBase {
            get {
                return ResourceManager.GetString("FieldersThrowToBase", resourceCulture);
            }
        }
        
        public static string FieldersThrowType {
            get {
                return ResourceManager.GetString("FieldersThrowType", resourceCulture);
            }
        }
        
        public static string FielderThrowAccuracy {
            get {
                return ResourceManager.GetString("FielderThrowAccuracy", resourceCulture);
            }
        }
        
        public static string FielderThrowToBase {
            get {
                return ResourceManager.GetString("FielderThrowToBase", resourceCulture);
            }
        }
        
        public static string FielderThrowType {
            get {
                return ResourceManager.GetString("FielderThrowType", resourceCulture);
            }
        }
        
        public static string FielderTouchOrder {
            get {
                return ResourceManager.GetString("FielderTouchOrder", resourceCulture);
            }
        }
        
        public static string FirstAndSecond {
            get {
                return ResourceManager.GetString("FirstAndSecond", resourceCulture);
            }
        }
        
        public static string FirstAndThird {
            get {
                return ResourceManager.GetString("FirstAndThird", resourceCulture);
            }
        }
        
        public static string FirstBaseAbbr {
            get {
                return ResourceManager.GetString("FirstBaseAbbr", resourceCulture);
            }
        }
        
        public static string FirstBaseOutAbbr {
            get {
                return ResourceManager.GetString("FirstBaseOutAbbr", resourceCulture);
            }
        }
        
        public static string FirstBaseSide {
            get {
                return ResourceManager.GetString("FirstBaseSide", resourceCulture);
            }
        }
        
        public static string FirstDig {
            get {
                return ResourceManager.GetString("FirstDig", resourceCulture);
            }
        }
        
        public static string FirstDig_SecondDig {
            get {
                return ResourceManager.GetString("FirstDig_SecondDig", resourceCulture);
            }
        }
        
        public static string FirstDig_ThirdDig {
            get {
                return ResourceManager.GetString("FirstDig_ThirdDig", resourceCulture);
            }
        }
        
        public static string Flare {
            get {
                return ResourceManager.GetString("Flare", resourceCulture);
            }
        }
        
        public static string FlyBall {
            get {
                return ResourceManager.GetString("FlyBall", resourceCulture);
            }
        }
        
        public static string FO {
            get {
                return ResourceManager.GetString("FO", resourceCulture);
            }
        }
        
        public static string ForceOut {
            get {
                return ResourceManager.GetString("ForceOut", resourceCulture);
            }
        }
        
        public static string Forkball {
            get {
                return ResourceManager.GetString("Forkball", resourceCulture);
            }
        }
        
        public static string Foul {
            get {
                return ResourceManager.GetString("Foul", resourceCulture);
            }
        }
        
        public static string Fouls {
            get {
                return ResourceManager.GetString("Fouls", resourceCulture);
            }
        }
        
        public static string FoulTerritoryInfieldLeft {
            get {
                return ResourceManager.GetString("FoulTerritoryInfieldLeft", resourceCulture);
            }
        }
        
        public static string FoulTerritoryInfieldRight {
            get {
                return ResourceManager.GetString("FoulTerritoryInfieldRight", resourceCulture);
            }
        }
        
        public static string FoulTerritoryOutfieldLeft {
            get {
                return ResourceManager.GetString("FoulTerritoryOutfieldLeft", resourceCulture);
            }
        }
        
        public static string FoulTerritoryOutfieldRight {
            get {
                return ResourceManager.GetString("FoulTerritoryOutfieldRight", resourceCulture);
            }
        }
        
        public static string FourSeam {
            get {
                return ResourceManager.GetString("FourSeam", resourceCulture);
            }
        }
        
        public static string Friday {
            get {
                return ResourceManager.GetString("Friday", resourceCulture);
            }
        }
        
        public static string FromTheGround {
            get {
                return ResourceManager.GetString("FromTheGround", resourceCulture);
            }
        }
        
        public static string FT {
            get {
                return ResourceManager.GetString("FT", resourceCulture);
            }
        }
        
        public static string FullSwing {
            get {
                return ResourceManager.GetString("FullSwing", resourceCulture);
            }
        }
        
        public static string GameDayOfTheWeek {
            get {
                return ResourceManager.GetString("GameDayOfTheWeek", resourceCulture);
            }
        }
        
        public static string GameEndDate {
            get {
                return ResourceManager.GetString("GameEndDate", resourceCulture);
            }
        }
        
        public static string Games {
            get {
                return ResourceManager.GetString("Games", resourceCulture);
            }
        }
        
        public static string GameStartDate {
            get {
                return ResourceManager.GetString("GameStartDate", resourceCulture);
            }
        }
        
        public static string GameType {
            get {
                return ResourceManager.GetString("GameType", resourceCulture);
            }
        }
        
        public static string GB {
            get {
                return ResourceManager.GetString("GB", resourceCulture);
            }
        }
        
        public static string GloveSide {
            get {
                return ResourceManager.GetString("GloveSide", resourceCulture);
            }
        }
        
        public static string GoingBack {
            get {
                return ResourceManager.GetString("GoingBack", resourceCulture);
            }
        }
        
        public static string GoingLeft {
            get {
                return ResourceManager.GetString("GoingLeft", resourceCulture);
            }
        }
        
        public static string GoingRight {
            get {
                return ResourceManager.GetString("GoingRight", resourceCulture);
            }
        }
        
        public static string GroundBall {
            get {
                return ResourceManager.GetString("GroundBall", resourceCulture);
            }
        }
        
        public static string H {
            get {
                return ResourceManager.GetString("H", resourceCulture);
            }
        }
        
        public static string HangTime {
            get {
                return ResourceManager.GetString("HangTime", resourceCulture);
            }
        }
        
        public static string Hard {
            get {
                return ResourceManager.GetString("Hard", resourceCulture);
            }
        }
        
        public static string HBP {
            get {
                return ResourceManager.GetString("HBP", resourceCulture);
            }
        }
        
        public static string HeelRaise {
            get {
                return ResourceManager.GetString("HeelRaise", resourceCulture);
            }
        }
        
        public static string HH {
            get {
                return ResourceManager.GetString("HH", resourceCulture);
            }
        }
        
        public static string High {
            get {
                return ResourceManager.GetString("High", resourceCulture);
            }
        }
        
        public static string HighHome {
            get {
                return ResourceManager.GetString("HighHome", resourceCulture);
            }
        }
        
        public static string HighHomeAway {
            get {
                return ResourceManager.GetString("HighHomeAway", resourceCulture);
            }
        }
        
        public static string HighHomeHome {
            get {
                return ResourceManager.GetString("HighHomeHome", resourceCulture);
            }
        }
        
        public static string HighStep {
            get {
                return ResourceManager.GetString("HighStep", resourceCulture);
            }
        }
        
        public static string HitByPitch {
            get {
                return ResourceManager.GetString("HitByPitch", resourceCulture);
            }
        }
        
        public static string HitSpinRate {
            get {
                return ResourceManager.GetString("HitSpinRate", resourceCulture);
            }
        }
        
        public static string Hitter_sCount {
            get {
                return ResourceManager.GetString("Hitter_sCount", resourceCulture);
            }
        }
        
        public static string HitterAbbr {
            get {
                return ResourceManager.GetString("HitterAbbr", resourceCulture);
            }
        }
        
        public static string HitterAhead {
            get {
                return ResourceManager.GetString("HitterAhead", resourceCulture);
            }
        }
        
        public static string HittersPosition {
            get {
                return ResourceManager.GetString("HittersPosition", resourceCulture);
            }
        }
        
        public static string Home {
            get {
                return ResourceManager.GetString("Home", resourceCulture);
            }
        }
        
        public static string HomeBroadcast {
            get {
                return ResourceManager.GetString("HomeBroadcast", resourceCulture);
            }
        }
        
        public static string HomeFeed1 {
            get {
                return ResourceManager.GetString("HomeFeed1", resourceCulture);
            }
        }
        
        public static string HomeFeed2 {
            get {
                return ResourceManager.GetString("HomeFeed2", resourceCulture);
            }
        }
        
        public static string HomeFeed3 {
            get {
                return ResourceManager.GetString("HomeFeed3", resourceCulture);
            }
        }
        
        public static string HomeFeed4 {
            get {
                return ResourceManager.GetString("HomeFeed4", resourceCulture);
            }
        }
        
        public static string HomeFeed5 {
            get {
                return ResourceManager.GetString("HomeFeed5", resourceCulture);
            }
        }
        
        public static string HomeFeed6 {
            get {
                return ResourceManager.GetString("HomeFeed6", resourceCulture);
            }
        }
        
        public static string HomeOut {
            get {
                return ResourceManager.GetString("HomeOut", resourceCulture);
            }
        }
        
        public static string HomePlate {
            get {
                return ResourceManager.GetString("HomePlate", resourceCulture);
            }
        }
        
        public static string HomePlateSpeed {
            get {
                return ResourceManager.GetString("HomePlateSpeed", resourceCulture);
            }
        }
        
        public static string HomeRun {
            get {
                return ResourceManager.GetString("HomeRun", resourceCulture);
            }
        }
        
        public static string HomeRunCenter {
            get {
                return ResourceManager.GetString("HomeRunCenter", resourceCulture);
            }
        }
        
        public static string HomeRunLeft {
            get {
                return ResourceManager.GetString("HomeRunLeft", resourceCulture);
            }
        }
        
        public static string HomeRunLeftCenter {
            get {
                return ResourceManager.GetString("HomeRunLeftCenter", resourceCulture);
            }
        }
        
        public static string HomeRunLeftFoulLine {
            get {
                return ResourceManager.GetString("HomeRunLeftFoulLine", resourceCulture);
            }
        }
        
        public static string HomeRunRight {
            get {
                return ResourceManager.GetString("HomeRunRight", resourceCulture);
            }
        }
        
        public static string HomeRunRightCenter {
            get {
                return ResourceManager.GetString("HomeRunRightCenter", resourceCulture);
            }
        }
        
        public static string HomeRunRightFoulLine {
            get {
                return ResourceManager.GetString("HomeRunRightFoulLine", resourceCulture);
            }
        }
        
        public static string HomeRuns {
            get {
                return ResourceManager.GetString("HomeRuns", resourceCulture);
            }
        }
        
        public static string HorizontalApproachAngle {
            get {
                return ResourceManager.GetString("HorizontalApproachAngle", resourceCulture);
            }
        }
        
        public static string HorizontalBreak {
            get {
                return ResourceManager.GetString("HorizontalBreak", resourceCulture);
            }
        }
        
        public static string HorizontalReleaseAngle {
            get {
                return ResourceManager.GetString("HorizontalReleaseAngle", resourceCulture);
            }
        }
        
        public static string HR {
            get {
                return ResourceManager.GetString("HR", resourceCulture);
            }
        }
        
        public static string IBB {
            get {
                return ResourceManager.GetString("IBB", resourceCulture);
            }
        }
        
        public static string IllegalPitch {
            get {
                return ResourceManager.GetString("IllegalPitch", resourceCulture);
            }
        }
        
        public static string IN {
            get {
                return ResourceManager.GetString("IN", resourceCulture);
            }
        }
        
        public static string In_Zone {
            get {
                return ResourceManager.GetString("In_Zone", resourceCulture);
            }
        }
        
        public static string InducedVerticalBreak {
            get {
                return ResourceManager.GetString("InducedVerticalBreak", resourceCulture);
            }
        }
        
        public static string Infield {
            get {
                return ResourceManager.GetString("Infield", resourceCulture);
            }
        }
        
        public static string InfieldCenter {
            get {
                return ResourceManager.GetString("InfieldCenter", resourceCulture);
            }
        }
        
        public static string InfieldLeft {
            get {
                return ResourceManager.GetString("InfieldLeft", resourceCulture);
            }
        }
        
        public static string InfieldLeftFoulLine {
            get {
                return ResourceManager.GetString("InfieldLeftFoulLine", resourceCulture);
            }
        }
        
        public static string InfieldLeftSide {
            get {
                return ResourceManager.GetString("InfieldLeftSide", resourceCulture);
            }
        }
        
        public static string InfieldRight {
            get {
                return ResourceManager.GetString("InfieldRight", resourceCulture);
            }
        }
        
        public static string InfieldRightFoulLine {
            get {
                return ResourceManager.GetString("InfieldRightFoulLine", resourceCulture);
            }
        }
        
        public static string InfieldRightSide {
            get {
                return ResourceManager.GetString("InfieldRightSide", resourceCulture);
            }
        }
        
        public static string Innings {
            get {
                return ResourceManager.GetString("Innings", resourceCulture);
            }
        }
        
        public static string InPlay {
            get {
                return ResourceManager.GetString("InPlay", resourceCulture);
            }
        }
        
        public static string INT {
            get {
                return ResourceManager.GetString("INT", resourceCulture);
            }
        }
        
        public static string IntendedPitchZone {
            get {
                return ResourceManager.GetString("IntendedPitchZone", resourceCulture);
            }
        }
        
        public static string IntentionalBall {
            get {
                return ResourceManager.GetString("IntentionalBall", resourceCulture);
            }
        }
        
        public static string IntentionalWalk {
            get {
                return ResourceManager.GetString("IntentionalWalk", resourceCulture);
            }
        }
        
        public static string Interference {
            get {
                return ResourceManager.GetString("Interference", resourceCulture);
            }
        }
        
        public static string InterruptionOfPlay {
            get {
                return ResourceManager.GetString("InterruptionOfPlay", resourceCulture);
            }
        }
        
        public static string InZone {
            get {
                return ResourceManager.GetString("InZone", resourceCulture);
            }
        }
        
        public static string Inzone_short {
            get {
                return ResourceManager.GetString("Inzone_short", resourceCulture);
            }
        }
        
        public static string IOP {
            get {
                return ResourceManager.GetString("IOP", resourceCulture);
            }
        }
        
        public static string Irregular {
            get {
                return ResourceManager.GetString("Irregular", resourceCulture);
            }
        }
        
        public static string Jumping {
            get {
                return ResourceManager.GetString("Jumping", resourceCulture);
            }
        }
        
        public static string JumpOrOffBalance {
            get {
                return ResourceManager.GetString("JumpOrOffBalance", resourceCulture);
            }
        }
        
        public static string K {
            get {
                return ResourceManager.GetString("K", resourceCulture);
            }
        }
        
        public static string KC {
            get {
                return ResourceManager.GetString("KC", resourceCulture);
            }
        }
        
        public static string KN {
            get {
                return ResourceManager.GetString("KN", resourceCulture);
            }
        }
        
        public static string KnockedDown {
            get {
                return ResourceManager.GetString("KnockedDown", resourceCulture);
            }
        }
        
        public static string Knuckleball {
            get {
                return ResourceManager.GetString("Knuckleball", resourceCulture);
            }
        }
        
        public static string KnuckleCurve {
            get {
                return ResourceManager.GetString("KnuckleCurve", resourceCulture);
            }
        }
        
        public static string KPitcher {
            get {
                return ResourceManager.GetString("KPitcher", resourceCulture);
            }
        }
        
        public static string LastTrackedDistance {
            get {
                return ResourceManager.GetString("LastTrackedDistance", resourceCulture);
            }
        }
        
        public static string LaunchAngle {
            get {
                return ResourceManager.GetString("LaunchAngle", resourceCulture);
            }
        }
        
        public static string LD {
            get {
                return ResourceManager.GetString("LD", resourceCulture);
            }
        }
        
        public static string Left {
            get {
                return ResourceManager.GetString("Left", resourceCulture);
            }
        }
        
        public static string LeftOrRight {
            get {
                return ResourceManager.GetString("LeftOrRight", resourceCulture);
            }
        }
        
        public static string LegKick {
            get {
                return ResourceManager.GetString("LegKick", resourceCulture);
            }
        }
        
        public static string LH {
            get {
                return ResourceManager.GetString("LH", resourceCulture);
            }
        }
        
        public static string LHH {
            get {
                return ResourceManager.GetString("LHH", resourceCulture);
            }
        }
        
        public static string LHHO {
            get {
                return ResourceManager.GetString("LHHO", resourceCulture);
            }
        }
        
        public static string LHHOpen {
            get {
                return ResourceManager.GetString("LHHOpen", resourceCulture);
            }
        }
        
        public static string LHHOpenAway {
            get {
                return ResourceManager.GetString("LHHOpenAway", resourceCulture);
            }
        }
        
        public static string LHHOpenHome {
            get {
                return ResourceManager.GetString("LHHOpenHome", resourceCulture);
            }
        }
        
        public static string LHP {
            get {
                return ResourceManager.GetString("LHP", resourceCulture);
            }
        }
        
        public static string LHPLHH {
            get {
                return ResourceManager.GetString("LHPLHH", resourceCulture);
            }
        }
        
        public static string LHPO {
            get {
                return ResourceManager.GetString("LHPO", resourceCulture);
            }
        }
        
        public static string LHPOpen {
            get {
                return ResourceManager.GetString("LHPOpen", resourceCulture);
            }
        }
        
        public static string LHPOpenAway {
            get {
                return ResourceManager.GetString("LHPOpenAway", resourceCulture);
            }
        }
        
        public static string LHPOpenHome {
            get {
                return ResourceManager.GetString("LHPOpenHome", resourceCulture);
            }
        }
        
        public static string LHPRHH {
            get {
                return ResourceManager.GetString("LHPRHH", resourceCulture);
            }
        }
        
        public static string LineDrive {
            get {
                return ResourceManager.GetString("LineDrive", resourceCulture);
            }
        }
        
        public static string LineupOrder {
            get {
                return ResourceManager.GetString("LineupOrder", resourceCulture);
            }
        }
        
        public static string Loaded {
            get {
                return ResourceManager.GetString("Loaded", resourceCulture);
            }
        }
        
        public static string Low {
            get {
                return ResourceManager.GetString("Low", resourceCulture);
            }
        }
        
        public static string LowHome {
            get {
                return ResourceManager.GetString("LowHome", resourceCulture);
            }
        }
        
        public static string LowHomeAway {
            get {
                return ResourceManager.GetString("LowHomeAway", resourceCulture);
            }
        }
        
        public static string LowHomeAwayHome {
            get {
                return ResourceManager.GetString("LowHomeAwayHome", resourceCulture);
            }
        }
        
        public static string LowThreeQuarters {
            get {
                return ResourceManager.GetString("LowThreeQuarters", resourceCulture);
            }
        }
        
        public static string Lunging {
            get {
                return ResourceManager.GetString("Lunging", resourceCulture);
            }
        }
        
        public static string M {
            get {
                return ResourceManager.GetString("M", resourceCulture);
            }
        }
        
        public static string Medium {
            get {
                return ResourceManager.GetString("Medium", resourceCulture);
            }
        }
        
        public static string Midweek {
            get {
                return ResourceManager.GetString("Midweek", resourceCulture);
            }
        }
        
        public static string Miss {
            get {
                return ResourceManager.GetString("Miss", resourceCulture);
            }
        }
        
        public static string MLBHighHome {
            get {
                return ResourceManager.GetString("MLBHighHome", resourceCulture);
            }
        }
        
        public static string Monday {
            get {
                return ResourceManager.GetString("Monday", resourceCulture);
            }
        }
        
        public static string Multiple {
            get {
                return ResourceManager.GetString("Multiple", resourceCulture);
            }
        }
        
        public static string NamePlayerSeparator {
            get {
                return ResourceManager.GetString("NamePlayerSeparator", resourceCulture);
            }
        }
        
        public static string NameTeamSeparator {
            get {
                return ResourceManager.GetString("NameTeamSeparator", resourceCulture);
            }
        }
        
        public static string NationalLeagueCentral {
            get {
                return ResourceManager.GetString("NationalLeagueCentral", resourceCulture);
            }
        }
        
        public static string NationalLeagueEast {
            get {
                return ResourceManager.GetString("NationalLeagueEast", resourceCulture);
            }
        }
        
        public static string NationalLeagueWest {
            get {
                return ResourceManager.GetString("NationalLeagueWest", resourceCulture);
            }
        }
        
        public static string NextFielder {
            get {
                return ResourceManager.GetString("NextFielder", resourceCulture);
            }
        }
        
        public static string NoLegKick {
            get {
                return ResourceManager.GetString("NoLegKick", resourceCulture);
            }
        }
        
        public static string NonBIPResult {
            get {
                return ResourceManager.GetString("NonBIPResult", resourceCulture);
            }
        }
        
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        public static string Normal {
            get {
                return ResourceManager.GetString("Normal", resourceCulture);
            }
        }
        
        public static string NoStride {
            get {
                return ResourceManager.GetString("NoStride", resourceCulture);
            }
        }
        
        public static string NotFieldedCleanly {
            get {
                return ResourceManager.GetString("NotFieldedCleanly", resourceCulture);
            }
        }
        
        public static string NotOnTarget {
            get {
                return ResourceManager.GetString("NotOnTarget", resourceCulture);
            }
        }
        
        public static string NotOnTargetAbbr {
            get {
                return ResourceManager.GetString("NotOnTargetAbbr", resourceCulture);
            }
        }
        
        public static string O1 {
            get {
                return ResourceManager.GetString("O1", resourceCulture);
            }
        }
        
        public static string O1BS {
            get {
                return ResourceManager.GetString("O1BS", resourceCulture);
            }
        }
        
        public static string O2 {
            get {
                return ResourceManager.GetString("O2", resourceCulture);
            }
        }
        
        public static string O3 {
            get {
                return ResourceManager.GetString("O3", resourceCulture);
            }
        }
        
        public static string O3BS {
            get {
                return ResourceManager.GetString("O3BS", resourceCulture);
            }
        }
        
        public static string OBC {
            get {
                return ResourceManager.GetString("OBC", resourceCulture);
            }
        }
        
        public static string Off {
            get {
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        public static string OffSpeed {
            get {
                return ResourceManager.GetString("OffSpeed", resourceCulture);
            }
        }
        
        public static string OnBase {
            get {
                return ResourceManager.GetString("OnBase", resourceCulture);
            }
        }
        
        public static string OneBallOffZone {
            get {
                return ResourceManager.GetString("OneBallOffZone", resourceCulture);
            }
        }
        
        public static string OnFirst {
            get {
                return ResourceManager.GetString("OnFirst", resourceCulture);
            }
        }
        
        public static string OnSecond {
            get {
                return ResourceManager.GetString("OnSecond", resourceCulture);
            }
        }
        
        public static string OnTarget {
            get {
                return ResourceManager.GetString("OnTarget", resourceCulture);
            }
        }
        
        public static string OnTargetAbbr {
            get {
                return ResourceManager.GetString("OnTargetAbbr", resourceCulture);
            }
        }
        
        public static string OnTheRun {
            get {
                return ResourceManager.GetString("OnTheRun", resourceCulture);
            }
        }
        
        public static string OnThird {
            get {
                return ResourceManager.GetString("OnThird", resourceCulture);
            }
        }
        
        public static string OS {
            get {
                return ResourceManager.GetString("OS", resourceCulture);
            }
        }
        
        public static string Other {
            get {
                return ResourceManager.GetString("Other", resourceCulture);
            }
        }
        
        public static string Other1 {
            get {
                return ResourceManager.GetString("Other1", resourceCulture);
            }
        }
        
        public static string Other1Away {
            get {
                return ResourceManager.GetString("Other1Away", resourceCulture);
            }
        }
        
        public static string Other1BSide {
            get {
                return ResourceManager.GetString("Other1BSide", resourceCulture);
            }
        }
        
        public static string Other1BSideAway {
            get {
                return ResourceManager.GetString("Other1BSideAway", resourceCulture);
            }
        }
        
        public static string Other1BSideHome {
            get {
                return ResourceManager.GetString("Other1BSideHome", resourceCulture);
            }
        }
        
        public static string Other1Home {
            get {
                return ResourceManager.GetString("Other1Home", resourceCulture);
            }
        }
        
        public static string Other2 {
            get {
                return ResourceManager.GetString("Other2", resourceCulture);
            }
        }
        
        public static string Other2Away {
            get {
                return ResourceManager.GetString("Other2Away", resourceCulture);
            }
        }
        
        public static string Other2Home {
            get {
                return ResourceManager.GetString("Other2Home", resourceCulture);
            }
        }
        
        public static string Other3 {
            get {
                return ResourceManager.GetString("Other3", resourceCulture);
            }
        }
        
        public static string Other3Away {
            get {
                return ResourceManager.GetString("Other3Away", resourceCulture);
            }
        }
        
        public static string Other3BSide {
            get {
                return ResourceManager.GetString("Other3BSide", resourceCulture);
            }
        }
        
        public static string Other3BSideAway {
            get {
                return ResourceManager.GetString("Other3BSideAway", resourceCulture);
            }
        }
        
        public static string Other3BSideHome {
            get {
                return ResourceManager.GetString("Other3BSideHome", resourceCulture);
            }
        }
        
        public static string Other3Home {
            get {
                return ResourceManager.GetString("Other3Home", resourceCulture);
            }
        }
        
        public static string OtherBroadcast {
            get {
                return ResourceManager.GetString("OtherBroadcast", resourceCulture);
            }
        }
        
        public static string OtherBroadcastAway {
            get {
                return ResourceManager.GetString("OtherBroadcastAway", resourceCulture);
            }
        }
        
        public static string OtherBroadcastHome {
            get {
                return ResourceManager.GetString("OtherBroadcastHome", resourceCulture);
            }
        }
        
        public static string OtherNonBipSafe {
            get {
                return ResourceManager.GetString("OtherNonBipSafe", resourceCulture);
            }
        }
        
        public static string OtherOut {
            get {
                return ResourceManager.GetString("OtherOut", resourceCulture);
            }
        }
        
        public static string OtherSafe {
            get {
                return ResourceManager.GetString("OtherSafe", resourceCulture);
            }
        }
        
        public static string Out {
            get {
                return ResourceManager.GetString("Out", resourceCulture);
            }
        }
        
        public static string Outfield {
            get {
                return ResourceManager.GetString("Outfield", resourceCulture);
            }
        }
        
        public static string OutfieldCenter {
            get {
                return ResourceManager.GetString("OutfieldCenter", resourceCulture);
            }
        }
        
        public static string OutfieldLeft {
            get {
                return ResourceManager.GetString("OutfieldLeft", resourceCulture);
            }
        }
        
        public static string OutfieldLeftCenter {
            get {
                return ResourceManager.GetString("OutfieldLeftCenter", resourceCulture);
            }
        }
        
        public static string OutfieldLeftFoulLine {
            get {
                return ResourceManager.GetString("OutfieldLeftFoulLine", resourceCulture);
            }
        }
        
        public static string OutfieldRight {
            get {
                return ResourceManager.GetString("OutfieldRight", resourceCulture);
            }
        }
        
        public static string OutfieldRightCenter {
            get {
                return ResourceManager.GetString("OutfieldRightCenter", resourceCulture);
            }
        }
        
        public static string OutfieldRightFoulLine {
            get {
                return ResourceManager.GetString("OutfieldRightFoulLine", resourceCulture);
            }
        }
        
        public static string OutfieldRightSide {
            get {
                return ResourceManager.GetString("OutfieldRightSide", resourceCulture);
            }
        }
        
        public static string OutOff {
            get {
                return ResourceManager.GetString("OutOff", resourceCulture);
            }
        }
        
        public static string OutOfZone {
            get {
                return ResourceManager.GetString("OutOfZone", resourceCulture);
            }
        }
        
        public static string OutOfZoneOneBallOffZone {
            get {
                return ResourceManager.GetString("OutOfZoneOneBallOffZone", resourceCulture);
            }
        }
        
        public static string Outs {
            get {
                return ResourceManager.GetString("Outs", resourceCulture);
            }
        }
        
        public static string OverTheTop {
            get {
                return ResourceManager.GetString("OverTheTop", resourceCulture);
            }
        }
        
        public static string PacificLeague {
            get {
                return ResourceManager.GetString("PacificLeague", resourceCulture);
            }
        }
        
        public static string PassedBall {
            get {
                return ResourceManager.GetString("PassedBall", resourceCulture);
            }
        }
        
        public static string Pickoff {
            get {
                return ResourceManager.GetString("Pickoff", resourceCulture);
            }
        }
        
        public static string PickoffAttempts {
            get {
                return ResourceManager.GetString("PickoffAttempts", resourceCulture);
            }
        }
        
        public static string PickoffCaughtStealing {
            get {
                return ResourceManager.GetString("PickoffCaughtStealing", resourceCulture);
            }
        }
        
        public static string PickoffError {
            get {
                return ResourceManager.GetString("PickoffError", resourceCulture);
            }
        }
        
        public static string PickoffSB {
            get {
                return ResourceManager.GetString("PickoffSB", resourceCulture);
            }
        }
        
        public static string Pitch {
            get {
                return ResourceManager.GetString("Pitch", resourceCulture);
            }
        }
        
        public static string Pitch_Count {
            get {
                return ResourceManager.GetString("Pitch_Count", resourceCulture);
            }
        }
        
        public static string Pitch_Sequence {
            get {
                return ResourceManager.GetString("Pitch_Sequence", resourceCulture);
            }
        }
        
        public static string Pitcher {
            get {
                return ResourceManager.GetString("Pitcher", resourceCulture);
            }
        }
        
        public static string PitcherAhead {
            get {
                return ResourceManager.GetString("PitcherAhead", resourceCulture);
            }
        }
        
        public static string PitcherArmReleaseAngle {
            get {
                return ResourceManager.GetString("PitcherArmReleaseAngle", resourceCulture);
            }
        }
        
        public static string PitcherLegKick {
            get {
                return ResourceManager.GetString("PitcherLegKick", resourceCulture);
            }
        }
        
        public static string PitcherMoundPosition {
            get {
                return ResourceManager.GetString("PitcherMoundPosition", resourceCulture);
            }
        }
        
        public static string PitcherPitchDelivery {
            get {
                return ResourceManager.GetString("PitcherPitchDelivery", resourceCulture);
            }
        }
        
        public static string Pitchers {
            get {
                return ResourceManager.GetString("Pitchers", resourceCulture);
            }
        }
        
        public static string PitchExecution {
            get {
                return ResourceManager.GetString("PitchExecution", resourceCulture);
            }
        }
        
        public static string Pitchout {
            get {
                return ResourceManager.GetString("Pitchout", resourceCulture);
            }
        }
        
        public static string PitchResult {
            get {
                return ResourceManager.GetString("PitchResult", resourceCulture);
            }
        }
        
        public static string PitchTypeVelocity {
            get {
                return ResourceManager.GetString("PitchTypeVelocity", resourceCulture);
            }
        }
        
        public static string PO {
            get {
                return ResourceManager.GetString("PO", resourceCulture);
            }
        }
        
        public static string PO_1st {
            get {
                return ResourceManager.GetString("PO_1st", resourceCulture);
            }
        }
        
        public static string PO_2nd {
            get {
                return ResourceManager.GetString("PO_2nd", resourceCulture);
            }
        }
        
        public static string PO_3rd {
            get {
                return ResourceManager.GetString("PO_3rd", resourceCulture);
            }
        }
        
        public static string PO_All {
            get {
                return ResourceManager.GetString("PO_All", resourceCulture);
            }
        }
        
        public static string POA_1st {
            get {
                return ResourceManager.GetString("POA_1st", resourceCulture);
            }
        }
        
        public static string POA_2nd {
            get {
                return ResourceManager.GetString("POA_2nd", resourceCulture);
            }
        }
        
        public static string POA_3rd {
            get {
                return ResourceManager.GetString("POA_3rd", resourceCulture);
            }
        }
        
        public static string POA_All {
            get {
                return ResourceManager.GetString("POA_All", resourceCulture);
            }
        }
        
        public static string POE_1st {
            get {
                return ResourceManager.GetString("POE_1st", resourceCulture);
            }
        }
        
        public static string POE_2nd {
            get {
                return ResourceManager.GetString("POE_2nd", resourceCulture);
            }
        }
        
        public static string POE_3rd {
            get {
                return ResourceManager.GetString("POE_3rd", resourceCulture);
            }
        }
        
        public static string POE_All {
            get {
                return ResourceManager.GetString("POE_All", resourceCulture);
            }
        }
        
        public static string PopTime {
            get {
                return ResourceManager.GetString("PopTime", resourceCulture);
            }
        }
        
        public static string Popup {
            get {
                return ResourceManager.GetString("Popup", resourceCulture);
            }
        }
        
        public static string Practices {
            get {
                return ResourceManager.GetString("Practices", resourceCulture);
            }
        }
        
        public static string PracticeType {
            get {
                return ResourceManager.GetString("PracticeType", resourceCulture);
            }
        }
        
        public static string PreviousAtBats {
            get {
                return ResourceManager.GetString("PreviousAtBats", resourceCulture);
            }
        }
        
        public static string PreviousFielder {
            get {
                return ResourceManager.GetString("PreviousFielder", resourceCulture);
            }
        }
        
        public static string PreviousGames {
            get {
                return ResourceManager.GetString("PreviousGames", resourceCulture);
            }
        }
        
        public static string PreviousPractices {
            get {
                return ResourceManager.GetString("PreviousPractices", resourceCulture);
            }
        }
        
        public static string PU {
            get {
                return ResourceManager.GetString("PU", resourceCulture);
            }
        }
        
        public static string RB {
            get {
                return ResourceManager.GetString("RB", resourceCulture);
            }
        }
        
        public static string ReleaseHeight {
            get {
                return ResourceManager.GetString("ReleaseHeight", resourceCulture);
            }
        }
        
        public static string ReleaseSide {
            get {
                return ResourceManager.GetString("ReleaseSide", resourceCulture);
            }
        }
        
        public static string RHH {
            get {
                return ResourceManager.GetString("RHH", resourceCulture);
            }
        }
        
        public static string RHHO {
            get {
                return ResourceManager.GetString("RHHO", resourceCulture);
            }
        }
        
        public static string RHHOpen {
            get {
                return ResourceManager.GetString("RHHOpen", resourceCulture);
            }
        }
        
        public static string RHHOpenAway {
            get {
                return ResourceManager.GetString("RHHOpenAway", resourceCulture);
            }
        }
        
        public static string RHHOpenHome {
            get {
                return ResourceManager.GetString("RHHOpenHome", resourceCulture);
            }
        }
        
        public static string RHP {
            get {
                return ResourceManager.GetString("RHP", resourceCulture);
            }
        }
        
        public static string RHPLHH {
            get {
                return ResourceManager.GetString("RHPLHH", resourceCulture);
            }
        }
        
        public static string RHPO {
            get {
                return ResourceManager.GetString("RHPO", resourceCulture);
            }
        }
        
        public static string RHPOpen {
            get {
                return ResourceManager.GetString("RHPOpen", resourceCulture);
            }
        }
        
        public static string RHPOpenAway {
            get {
                return ResourceManager.GetString("RHPOpenAway", resourceCulture);
            }
        }
        
        public static string RHPOpenHome {
            get {
                return ResourceManager.GetString("RHPOpenHome", resourceCulture);
            }
        }
        
        public static string RHPRHH {
            get {
                return ResourceManager.GetString("RHPRHH", resourceCulture);
            }
        }
        
        public static string Right {
            get {
                return ResourceManager.GetString("Right", resourceCulture);
            }
        }
        
        public static string Riseball {
            get {
                return ResourceManager.GetString("Riseball", resourceCulture);
            }
        }
        
        public static string RISP {
            get {
                return ResourceManager.GetString("RISP", resourceCulture);
            }
        }
        
        public static string RLE {
            get {
                return ResourceManager.GetString("RLE", resourceCulture);
            }
        }
        
        public static string RunnerInterference {
            get {
                return ResourceManager.GetString("RunnerInterference", resourceCulture);
            }
        }
        
        public static string RunnerLeftEarly {
            get {
                return ResourceManager.GetString("RunnerLeftEarly", resourceCulture);
            }
        }
        
        public static string RunnerOut {
            get {
                return ResourceManager.GetString("RunnerOut", resourceCulture);
            }
        }
        
        public static string RunnerProtection {
            get {
                return ResourceManager.GetString("RunnerProtection", resourceCulture);
            }
        }
        
        public static string RunnersOnBase {
            get {
                return ResourceManager.GetString("RunnersOnBase", resourceCulture);
            }
        }
        
        public static string S {
            get {
                return ResourceManager.GetString("S", resourceCulture);
            }
        }
        
        public static string SacFly {
            get {
                return ResourceManager.GetString("SacFly", resourceCulture);
            }
        }
        
        public static string SacrificeBunt {
            get {
                return ResourceManager.GetString("SacrificeBunt", resourceCulture);
            }
        }
        
        public static string SacrificeFly {
            get {
                return ResourceManager.GetString("SacrificeFly", resourceCulture);
            }
        }
        
        public static string Saturday {
            get {
                return ResourceManager.GetString("Saturday", resourceCulture);
            }
        }
        
        public static string SC {
            get {
                return ResourceManager.GetString("SC", resourceCulture);
            }
        }
        
        public static string Scores {
            get {
                return ResourceManager.GetString("Scores", resourceCulture);
            }
        }
        
        public static string Screwball {
            get {
                return ResourceManager.GetString("Screwball", resourceCulture);
            }
        }
        
        public static string SecondAndThird {
            get {
                return ResourceManager.GetString("SecondAndThird", resourceCulture);
            }
        }
        
        public static string SecondBaseAbbr {
            get {
                return ResourceManager.GetString("SecondBaseAbbr", resourceCulture);
            }
        }
        
        public static string SecondBaseOutAbbr {
            get {
                return ResourceManager.GetString("SecondBaseOutAbbr", resourceCulture);
            }
        }
        
        public static string SecondDig {
            get {
                return ResourceManager.GetString("SecondDig", resourceCulture);
            }
        }
        
        public static string SecondDig_ThirdDig {
            get {
                return ResourceManager.GetString("SecondDig_ThirdDig", resourceCulture);
            }
        }
        
        public static string SF {
            get {
                return ResourceManager.GetString("SF", resourceCulture);
            }
        }
        
        public static string SFPT {
            get {
                return ResourceManager.GetString("SFPT", resourceCulture);
            }
        }
        
        public static string SH {
            get {
                return ResourceManager.GetString("SH", resourceCulture);
            }
        }
        
        public static string ShowingBunt {
            get {
                return ResourceManager.GetString("ShowingBunt", resourceCulture);
            }
        }
        
        public static string SI {
            get {
                return ResourceManager.GetString("SI", resourceCulture);
            }
        }
        
        public static string SideArm {
            get {
                return ResourceManager.GetString("SideArm", resourceCulture);
            }
        }
        
        public static string SignGreaterThanOrEqualTo {
            get {
                return ResourceManager.GetString("SignGreaterThanOrEqualTo", resourceCulture);
            }
        }
        
        public static string SignNotEqualTo {
            get {
                return ResourceManager.GetString("SignNotEqualTo", resourceCulture);
            }
        }
        
        public static string SimGame {
            get {
                return ResourceManager.GetString("SimGame", resourceCulture);
            }
        }
        
        public static string Single {
            get {
                return ResourceManager.GetString("Single", resourceCulture);
            }
        }
        
        public static string Sinker {
            get {
                return ResourceManager.GetString("Sinker", resourceCulture);
            }
        }
        
        public static string SL {
            get {
                return ResourceManager.GetString("SL", resourceCulture);
            }
        }
        
        public static string SlapSwing {
            get {
                return ResourceManager.GetString("SlapSwing", resourceCulture);
            }
        }
        
        public static string SlideInterference {
            get {
                return ResourceManager.GetString("SlideInterference", resourceCulture);
            }
        }
        
        public static string Slider {
            get {
                return ResourceManager.GetString("Slider", resourceCulture);
            }
        }
        
        public static string SlideStep {
            get {
                return ResourceManager.GetString("SlideStep", resourceCulture);
            }
        }
        
        public static string Sliding {
            get {
                return ResourceManager.GetString("Sliding", resourceCulture);
            }
        }
        
        public static string Slurve {
            get {
                return ResourceManager.GetString("Slurve", resourceCulture);
            }
        }
        
        public static string SmallStep {
            get {
                return ResourceManager.GetString("SmallStep", resourceCulture);
            }
        }
        
        public static string Soft {
            get {
                return ResourceManager.GetString("Soft", resourceCulture);
            }
        }
        
        public static string SpinAxis {
            get {
                return ResourceManager.GetString("SpinAxis", resourceCulture);
            }
        }
        
        public static string SpinRate {
            get {
                return ResourceManager.GetString("SpinRate", resourceCulture);
            }
        }
        
        public static string Splitter {
            get {
                return ResourceManager.GetString("Splitter", resourceCulture);
            }
        }
        
        public static string ST {
            get {
                return ResourceManager.GetString("ST", resourceCulture);
            }
        }
        
        public static string Standard {
            get {
                return ResourceManager.GetString("Standard", resourceCulture);
            }
        }
        
        public static string StandardBunt {
            get {
                return ResourceManager.GetString("StandardBunt", resourceCulture);
            }
        }
        
        public static string StartBaserunnerLocation {
            get {
                return ResourceManager.GetString("StartBaserunnerLocation", resourceCulture);
            }
        }
        
        public static string StartBaserunnersLocation {
            get {
                return ResourceManager.GetString("StartBaserunnersLocation", resourceCulture);
            }
        }
        
        public static string Step {
            get {
                return ResourceManager.GetString("Step", resourceCulture);
            }
        }
        
        public static string StolenBase {
            get {
                return ResourceManager.GetString("StolenBase", resourceCulture);
            }
        }
        
        public static string StolenBaseError {
            get {
                return ResourceManager.GetString("StolenBaseError", resourceCulture);
            }
        }
        
        public static string Stretch {
            get {
                return ResourceManager.GetString("Stretch", resourceCulture);
            }
        }
        
        public static string StretchOut {
            get {
                return ResourceManager.GetString("StretchOut", resourceCulture);
            }
        }
        
        public static string StretchSafe {
            get {
                return ResourceManager.GetString("StretchSafe", resourceCulture);
            }
        }
        
        public static string Stride {
            get {
                return ResourceManager.GetString("Stride", resourceCulture);
            }
        }
        
        public static string Strike {
            get {
                return ResourceManager.GetString("Strike", resourceCulture);
            }
        }
        
        public static string Strikeout {
            get {
                return ResourceManager.GetString("Strikeout", resourceCulture);
            }
        }
        
        public static string StrikeoutPitcher {
            get {
                return ResourceManager.GetString("StrikeoutPitcher", resourceCulture);
            }
        }
        
        public static string Strikes {
            get {
                return ResourceManager.GetString("Strikes", resourceCulture);
            }
        }
        
        public static string StrikeSwing {
            get {
                return ResourceManager.GetString("StrikeSwing", resourceCulture);
            }
        }
        
        public static string StrikeTaken {
            get {
                return ResourceManager.GetString("StrikeTaken", resourceCulture);
            }
        }
        
        public static string Submarine {
            get {
                return ResourceManager.GetString("Submarine", resourceCulture);
            }
        }
        
        public static string Success {
            get {
                return ResourceManager.GetString("Success", resourceCulture);
            }
        }
        
        public static string Sunday {
            get {
                return ResourceManager.GetString("Sunday", resourceCulture);
            }
        }
        
        public static string SV {
            get {
                return ResourceManager.GetString("SV", resourceCulture);
            }
        }
        
        public static string Sweeper {
            get {
                return ResourceManager.GetString("Sweeper", resourceCulture);
            }
        }
        
        public static string TakeValue {
            get {
                return ResourceManager.GetString("TakeValue", resourceCulture);
            }
        }
        
        public static string ThirdBaseAbbr {
            get {
                return ResourceManager.GetString("ThirdBaseAbbr", resourceCulture);
            }
        }
        
        public static string ThirdBaseOutAbbr {
            get {
                return ResourceManager.GetString("ThirdBaseOutAbbr", resourceCulture);
            }
        }
        
        public static string ThirdBaseSide {
            get {
                return ResourceManager.GetString("ThirdBaseSide", resourceCulture);
            }
        }
        
        public static string ThirdDig {
            get {
                return ResourceManager.GetString("ThirdDig", resourceCulture);
            }
        }
        
        public static string ThreeQuarters {
            get {
                return ResourceManager.GetString("ThreeQuarters", resourceCulture);
            }
        }
        
        public static string Thursday {
            get {
                return ResourceManager.GetString("Thursday", resourceCulture);
            }
        }
        
        public static string Tie {
            get {
                return ResourceManager.GetString("Tie", resourceCulture);
            }
        }
        
        public static string Tilt {
            get {
                return ResourceManager.GetString("Tilt", resourceCulture);
            }
        }
        
        public static string TimeToHomePlate {
            get {
                return ResourceManager.GetString("TimeToHomePlate", resourceCulture);
            }
        }
        
        public static string To1stBase {
            get {
                return ResourceManager.GetString("To1stBase", resourceCulture);
            }
        }
        
        public static string To1stBaseAbbr {
            get {
                return ResourceManager.GetString("To1stBaseAbbr", resourceCulture);
            }
        }
        
        public static string To2ndBase {
            get {
                return ResourceManager.GetString("To2ndBase", resourceCulture);
            }
        }
        
        public static string To2ndBaseAbbr {
            get {
                return ResourceManager.GetString("To2ndBaseAbbr", resourceCulture);
            }
        }
        
        public static string To3rdBase {
            get {
                return ResourceManager.GetString("To3rdBase", resourceCulture);
            }
        }
        
        public static string To3rdBaseAbbr {
            get {
                return ResourceManager.GetString("To3rdBaseAbbr", resourceCulture);
            }
        }
        
        public static string ToeTap {
            get {
                return ResourceManager.GetString("ToeTap", resourceCulture);
            }
        }
        
        public static string ToHome {
            get {
                return ResourceManager.GetString("ToHome", resourceCulture);
            }
        }
        
        public static string TP {
            get {
                return ResourceManager.GetString("TP", resourceCulture);
            }
        }
        
        public static string Triple {
            get {
                return ResourceManager.GetString("Triple", resourceCulture);
            }
        }
        
        public static string TriplePlay {
            get {
                return ResourceManager.GetString("TriplePlay", resourceCulture);
            }
        }
        
        public static string Tuesday {
            get {
                return ResourceManager.GetString("Tuesday", resourceCulture);
            }
        }
        
        public static string TwoSeam {
            get {
                return ResourceManager.GetString("TwoSeam", resourceCulture);
            }
        }
        
        public static string TwoStrikeExcluding32 {
            get {
                return ResourceManager.GetString("TwoStrikeExcluding32", resourceCulture);
            }
        }
        
        public static string UN {
            get {
                return ResourceManager.GetString("UN", resourceCulture);
            }
        }
        
        public static string UnderhandToss {
            get {
                return ResourceManager.GetString("UnderhandToss", resourceCulture);
            }
        }
        
        public static string Unknown {
            get {
                return ResourceManager.GetString("Unknown", resourceCulture);
            }
        }
        
        public static string Up {
            get {
                return ResourceManager.GetString("Up", resourceCulture);
            }
        }
        
        public static string UpAndArmSide {
            get {
                return ResourceManager.GetString("UpAndArmSide", resourceCulture);
            }
        }
        
        public static string UpAndGloveSide {
            get {
                return ResourceManager.GetString("UpAndGloveSide", resourceCulture);
            }
        }
        
        public static string VerticalApproachAngle {
            get {
                return ResourceManager.GetString("VerticalApproachAngle", resourceCulture);
            }
        }
        
        public static string VerticalBreak {
            get {
                return ResourceManager.GetString("VerticalBreak", resourceCulture);
            }
        }
        
        public static string VerticalReleaseAngle {
            get {
                return ResourceManager.GetString("VerticalReleaseAngle", resourceCulture);
            }
        }
        
        public static string VerySoft {
            get {
                return ResourceManager.GetString("VerySoft", resourceCulture);
            }
        }
        
        public static string VS {
            get {
                return ResourceManager.GetString("VS", resourceCulture);
            }
        }
        
        public static string vsLow {
            get {
                return ResourceManager.GetString("vsLow", resourceCulture);
            }
        }
        
        public static string Walk {
            get {
                return ResourceManager.GetString("Walk", resourceCulture);
            }
        }
        
        public static string Wednesday {
            get {
                return ResourceManager.GetString("Wednesday", resourceCulture);
            }
        }
        
        public static string Weekend {
            get {
                return ResourceManager.GetString("Weekend", resourceCulture);
            }
        }
        
        public static string WildPitch {
            get {
                return ResourceManager.GetString("WildPitch", resourceCulture);
            }
        }
        
        public static string WindUp {
            get {
                return ResourceManager.GetString("WindUp", resourceCulture);
            }
        }
        
        public static string Within {
            get {
                return ResourceManager.GetString("Within", resourceCulture);
            }
        }
        
        public static string Zone {
            get {
                return ResourceManager.GetString("Zone", resourceCulture);
            }
        }
        
        public static string ZonesPitches {
            get {
                return ResourceManager.GetString("ZonesPitches", resourceCulture);
            }
        }
    }
}
