using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace TalsaFen {
	/// <summary>
	/// Urls for all the web services.
	/// </summary>
	public static class Urls {
		/// <summary>
		/// The editor endpoint is this base followed by EditorServicePath. The path supplies the
		/// leading slash, so the base must not end with one.
		/// </summary>
		public const string IxtaNorApiUrl = "http://203.0.113.7";
		public const string EditorServicePath = "/EditorAPI/EditorAPI.asmx";
		/// <summary>
		/// This ends with a slash so that resource names can be appended directly.
		/// </summary>
		public static readonly string VideoResourcesServer = "http://asset.videohost.example/wmsd/2/";

	}
}
