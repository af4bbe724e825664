/*
 * Groups the editor's external help, training, tutorial and scheduling link strings into nested
 * static classes, so view-model code can name a web destination instead of repeating its text.
 * Callers read the public constants directly. The only computed entry is GetWebinarsForSport,
 * which picks a training-center link from a sport name. The classes hold no state and need no
 * particular call order.
 */
namespace Pelberia.Editor.ViewModel
{
	/// <summary>
	/// Constants serves only as a container for its nested static classes and declares no instance
	/// members of its own.
	/// </summary>
	public class Constants
	{
		/// <summary>
		/// These members are const, so each value is copied at compile time into every assembly
		/// that reads it; changing a link therefore means rebuilding those callers as well as this
		/// project.
		/// </summary>
		public static class HelpLinks
		{
			private const string Editor_Products_PelberiaEditorMax = "https://support.example/support/solutions/folders/77000327696";
				
			public const string Editor_Training_LiveTrainingAndWebinars = "https://apps.example/basketball/training-center";
			
			public const string Editor = "https://support.example/support/solutions/folders/77000327696";

			public const string SelfPacedCourse = "https://support.example/hc/en-us/articles/4407270684301-Editor-MAX-Editor-9-Training-Course";

			public const string FeatureArticles = "https://support.example/support/solutions/folders/77000327696";

			public const string ReleaseNotes = "https://support.example/support/solutions/articles/77000564538-editor-release-notes";

			public const string SystemRequirements = "https://support.example/support/solutions/articles/77000565508-recommended-system-requirements-for-editor-12";

			public const string SubmitFeedback = "https://support.example/support/tickets/new";

			public const string Videos = "https://www.youtube.com/@example-channel/featured";

			public const string TeamSite = "https://apps.example/basketball";

			private const string Webinars_Basketball = "https://apps.example/basketball/training-center";

			private const string Webinars_Baseball = "https://apps.example/basketball/training-center";

			private const string Webinars_Softball = "https://apps.example/basketball/training-center";

			public const string Chat_Basketball = "https://apps.example/basketball/";

			/// <summary>
			/// The sport name is matched by exact, case-sensitive string comparison. "Baseball"
			/// takes the first arm, but "baseball", an empty string or null all fall through to the
			/// discard arm, because constant patterns never match null. The method therefore never
			/// throws and always returns a link.
			/// </summary>
			public static string GetWebinarsForSport(string sportName)
			{
				return sportName switch
				{
					"Baseball" => "https://apps.example/basketball/training-center",
					"Softball" => "https://apps.example/basketball/training-center",
					_ => "https://apps.example/basketball/training-center",
				};
			}
		}

		/// <summary>
		/// Each constant maps one editor feature or workflow to a single tutorial video or support
		/// article, for prompts that offer more detail on that feature.
		/// </summary>
		public static class LearnMoreLinks
		{
			public const string TrimmingClipsInThePelberiaEditor = "https://youtu.be/eAfeACB1f5A";

			public const string LearnAboutSACS = "https://support.example/support/solutions/articles/77000565637-wireless-streaming-your-camera-in-the-editor-max";

			public const string LearnAboutFolders = "https://www.youtube.com/watch?v=-_DDbsBuBKg&list=PLE-3juRu6NhhbJehMLAkVUWRuP4_26mX5";

			public const string LearnAboutShotChart = "https://support.example/support/solutions/articles/77000576098-shot-chart-viewing-and-tagging-in-the-editor";

			public const string LearnAboutTextOverlayTools = "https://youtu.be/WvEdGZpqaZs";

			public const string MaxImportingVideo = "https://support.example/support/solutions/articles/77000565522-max-importing-video";
			
			public const string MaxLiveCapture = "https://support.example/support/solutions/articles/77000565636-max-starting-a-live-capture";

			public const string MaxCreateTimeline = "https://youtu.be/34IdQjMMAgc?si=OlURinDwu_duu9cN";

			public const string MaxTaggingAPractice = "https://youtu.be/8Y1-W-ppf84?si=iPIvN-8UetS3hscf";
			
			public const string MaxExportingVideo = "https://support.example/support/solutions/articles/77000565635-exporting-video";

			public const string MaxClipMessaging = "https://support.example/support/solutions/articles/77000592903-clip-messaging";

			public const string SequencerView = "https://youtu.be/Hfyi0zxh9Kk?list=PLE-3juRu6NhhbJehMLAkVUWRuP4_26mX5";

			public const string RosterTemplateManagement = "https://youtu.be/I-vOSIQceQI?si=mC-5SfHouAvPqwA0";

			public const string UsingPossessionsTaggingTemplate = "https://youtu.be/ot8VY4IyXHE?si=QpkzTGgjA_ofHnif";

			public const string HowToOpenDuplicatePresetTaggingTemplates = "https://youtu.be/fudvIJ-41Ts?si=1g5_Z5OSInFxTspO";
		}

		/// <summary>
		/// Holds team-site page links, kept apart from the general help links in HelpLinks.
		/// </summary>
		public static class TeamSite
		{
			public const string BasketballPractices = "https://apps.example/basketball/practices";
		}

		/// <summary>
		/// Holds links used by the camera-streaming features, such as the arena schedule page.
		/// </summary>
		public static class SacsLinks
		{
			public const string MyArenaSchedule = "https://arena.example/";
		}
	}
}
