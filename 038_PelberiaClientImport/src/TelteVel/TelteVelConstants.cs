/*
 * Gathers the string keys the importer looks up in package property lists, together with the file
 * extensions and folder names that locate a package's metadata and video. TelteVelImporter uses
 * the extensions, package, video, folder, structure, event, timing and colour keys when it builds
 * a Package.
 */
using System;

namespace Pelberia.Client.Import.TelteVel;

public static class TelteVelConstants
{
	public static class FileExtensions
	{
		/// <summary>
		/// These extensions have no leading dot because they are compared with EndsWith;
		/// GetMedataFile adds the dot itself where it matches names ignoring case.
		/// </summary>
		public const string Package = "pkg";

		public const string Metadata = "metadata";

		public const string AppleVideo = "mov";
	}

	public static class Package
	{
		/// <summary>
		/// Read both as the package title and as the file name GetMasterVideoFile tries inside the
		/// package.
		/// </summary>
		public const string Title = "Title";

		/// <summary>
		/// May hold a file URI or a plain path; GetMasterVideoFile accepts either.
		/// </summary>
		public const string MoviePath = "Movie Path";

		public const string Version = "version";
	}

	public static class Video
	{
		public const string StartTime = "Start Time";
		public const string EndTime = "End Time";
	}

	public static class Folders
	{
		public const string VideoContent = "VideoContent";
	}

	public static class Labels
	{
		public const string Notes = "Event Notes";

		/// <summary>
		/// The trailing spaces are part of this key's value.
		/// </summary>
		public const string Attributes = "attrib   ";
	}

	public static class Structure
	{
		public const string Events = "Events";
		/// <summary>
		/// Sets is read from the "Labels" key and an event's labels from "codes", so the constant
		/// names follow the imported model, not the key text.
		/// </summary>
		public const string Sets = "Labels";
		public const string Labels = "codes";
		public const string TimelineDrawing = "Timeline Drawing";
		public const string InstanceDrawing = "Instance Drawing";
	}

	public static class Event
	{
		public const string Title = "title";
		public const string Notes = "note";
		public const string Rating = "rating";
		public const string Color = "color";
		public const string ImageDescriptor = "image descriptor";
		public const string ImageData = "image data";
	}

	public static class Timings
	{
		public const string StartTime = "start";
		public const string EndTime = "end";
	}

	/// <summary>
	/// Keys of a set's colour dictionary; the importer shifts each channel right by 8 before
	/// building the colour.
	/// </summary>
	public static class Color
	{
		public const string Red = "red";
		public const string Green = "green";
		public const string Blue = "blue";
	}

	public static class Template
	{
		public const string ActionClass = "action_class";
		public const string ActionPrototype = "action_prototype";
		public const string ModifierDescriptor = "modifier_descriptor";
		public const string PlayErrorType = "play_error_type";
	}

	public static class Palette
	{
		public const string Title = "title";
	}

	public static class Filtering
	{
		public const string Active = "active";
		public const string Group = "group";
		public const string MinBursts = "min_bursts";
		public const string MaxBursts = "max_bursts";
		public const string MinWorkRate = "min_work_rate";
		public const string MaxWorkRate = "max_work_rate";
		public const string MinRestPeriod = "min_rest_period";
		public const string MaxRestPeriod = "max_rest_period";
	}

	public static class Analysis
	{
		public const string Results = "analysis_results";
		public const string AthletesFiltering = "athlete_filtering";
	}

	public static class Properties
	{
		public const string ItemID = "ItemID";
		public const string ListID = "ListID";

		public static class Color
		{
			public const string Red = "color_Red";

			public const string Blue = "color_Blue";

			public const string Green = "color_Green";

			public const string Alpha = "color_Alpha";

			public const string ColorSpace = "color_ColorSpace";
		}
	}
}
