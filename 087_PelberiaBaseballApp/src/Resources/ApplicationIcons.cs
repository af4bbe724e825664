/*
 * Supplies the string keys and resource path templates that name the app's icons and images, all
 * from one static class with no state. Almost every property returns its own name through nameof,
 * so its value is fixed at compile time and always matches the member name. Two properties return
 * literal keys that differ from their names. Two others return composite format templates for
 * embedded resource URIs, which callers fill in before use.
 */
namespace Pelberia.Baseball.App.Resources
{
	public static class ApplicationIcons
	{

		/// <summary>
		/// A composite format template, not a finished URI: the {0} slot sits before "View" and the
		/// {1} slot before "Hand". For example, string.Format with "A" and "B" yields
		/// "resm:Pelberia.Baseball.App.Resources.Images.StrikeZoneBkAViewBHand.png?assembly=Pelberia".
		/// Used unformatted, the braces stay in the path.
		/// </summary>
		public static string StrikeZoneBkViewHand => "resm:Pelberia.Baseball.App.Resources.Images.StrikeZoneBk{0}View{1}Hand.png?assembly=Pelberia";

		/// <summary>
		/// Same two-slot template as StrikeZoneBkViewHand, differing only by the "Bullpen" prefix
		/// on the image name, so the same pair of arguments fills either one.
		/// </summary>
		public static string BullpenStrikeZoneBkViewHand => "resm:Pelberia.Baseball.App.Resources.Images.BullpenStrikeZoneBk{0}View{1}Hand.png?assembly=Pelberia";

		/// <summary>
		/// nameof(Add) evaluates to "Add" at compile time, so a rename refactoring changes both the
		/// property and the string it returns; every key below built this way behaves the same.
		/// </summary>
		public static string Add => nameof(Add);
		public static string ArrowLeft => nameof(ArrowLeft);
		public static string ArrowRight => nameof(ArrowRight);
		public static string ArrowUp => nameof(ArrowUp);
		/// <summary>
		/// Unlike its neighbours, this returns a literal that does not match the property name, and
		/// ArrowPrev below does the same with "AtBatsPrev". Renaming either property leaves its key
		/// unchanged, and changing the key means editing the literal itself.
		/// </summary>
		public static string ArrowNext => "AtBatsNext";
		public static string ArrowPrev => "AtBatsPrev";
		public static string ChartPie => nameof(ChartPie);
		public static string Delete => nameof(Delete);
		public static string ExpandDown => nameof(ExpandDown);
		public static string ExpandRight => nameof(ExpandRight);
		public static string List => nameof(List);
		public static string Pictures => nameof(Pictures);
		public static string PicturesList => nameof(PicturesList);
		public static string PitchesOrder => nameof(PitchesOrder);
		public static string PlaySequence => nameof(PlaySequence);
		public static string PlayToPlayer => nameof(PlayToPlayer);
		public static string MultiZone => nameof(MultiZone);
		public static string Zone => nameof(Zone);
		public static string Main => nameof(Main);
		public static string Stacked => nameof(Stacked);
		public static string Game => nameof(Game);
		public static string PlayList => nameof(PlayList);
		public static string AddVideo => nameof(AddVideo);
		public static string AddVideoCheck => nameof(AddVideoCheck);
		public static string Minus1Frame => nameof(Minus1Frame);
		public static string Plus1Frame => nameof(Plus1Frame);
		public static string MoveToStart => nameof(MoveToStart);
		public static string MoveToNext => nameof(MoveToNext);
		public static string SpeedUp => nameof(SpeedUp);
		public static string SpeedDown => nameof(SpeedDown);
		public static string ToStart => nameof(ToStart);
		public static string ToEnd => nameof(ToEnd);
		public static string Play => nameof(Play);
		public static string PlaySmall => nameof(PlaySmall);
		public static string VideoExitFullScreen => nameof(VideoExitFullScreen);
		public static string Pause => nameof(Pause);
		public static string PauseSmall => nameof(PauseSmall);
		public static string StrikeZone => nameof(StrikeZone);
		public static string StrikeZones => nameof(StrikeZones);
		public static string Foul => nameof(Foul);
		public static string Reports => nameof(Reports);
		public static string DataPanel => nameof(DataPanel);
		public static string PitchResultNone => nameof(PitchResultNone);
		public static string PitchResultBall => nameof(PitchResultBall);
		public static string PitchResultFoul => nameof(PitchResultFoul);
		public static string PitchResultHit => nameof(PitchResultHit);
		public static string PitchResultHitByPitch => nameof(PitchResultHitByPitch);
		public static string PitchResultStrikeLooking => nameof(PitchResultStrikeLooking);
		public static string PitchResultStrikeSwinging => nameof(PitchResultStrikeSwinging);
		public static string SavedReports => nameof(SavedReports);
		public static string Practice => nameof(Practice);
		public static string HomeplateBatter => nameof(HomeplateBatter);
		public static string HomeplatePitcher => nameof(HomeplatePitcher);
		public static string Close => nameof(Close);
		public static string FullScreen => nameof(FullScreen);
		public static string ExitFullScreen => nameof(ExitFullScreen);
		public static string SendToNetEditorSmall => nameof(SendToNetEditorSmall);
		public static string VideoChart => nameof(VideoChart);
		public static string Dock => nameof(Dock);
		public static string UnDock => nameof(UnDock);
		public static string AngleSelect => nameof(AngleSelect);
		public static string PlayPrev => nameof(PlayPrev);
		public static string PlayNext => nameof(PlayNext);
		public static string SlideLeft => nameof(SlideLeft);
		public static string SlideRight => nameof(SlideRight);
		public static string RightOpen => nameof(RightOpen);
		public static string RightClose => nameof(RightClose);
		public static string Video1Up => nameof(Video1Up);
		public static string Video2Up => nameof(Video2Up);
		public static string Video3Up => nameof(Video3Up);
		public static string Video4Up => nameof(Video4Up);
		public static string Video4UpEqual => nameof(Video4UpEqual);
		public static string FullArrowUp => nameof(FullArrowUp);
		public static string FullArrowDown => nameof(FullArrowDown);
		/// <summary>
		/// Returns the plain key "StrikeZoneBkPitcherView", with no resm path or format slots, so
		/// it is not interchangeable with the StrikeZoneBkViewHand template;
		/// StrikeZoneBkCatcherView below works the same way.
		/// </summary>
		public static string StrikeZoneBkPitcherView => nameof(StrikeZoneBkPitcherView);
		public static string StrikeZoneBkCatcherView => nameof(StrikeZoneBkCatcherView);
		public static string SendToNetEditor => nameof(SendToNetEditor);
		public static string Warning => nameof(Warning);
		public static string PitchChart => nameof(PitchChart);
		public static string FieldChart => nameof(FieldChart);
		public static string RunnersChart => nameof(RunnersChart);
		public static string PdfFileFormatSymbol => nameof(PdfFileFormatSymbol);
		public static string CsvFileFormatSymbol => nameof(CsvFileFormatSymbol);
		public static string RevertTime => nameof(RevertTime);
		public static string RefreshDoubleArrow => nameof(RefreshDoubleArrow);
		public static string Labels => nameof(Labels);
		/// <summary>
		/// Returns the bare name "BullpenStrikeZone", separate from the BullpenStrikeZoneBkViewHand
		/// URI template, which needs formatting before it can be used.
		/// </summary>
		public static string BullpenStrikeZone => nameof(BullpenStrikeZone);
		public static string Ball => nameof(Ball);

	}
}
