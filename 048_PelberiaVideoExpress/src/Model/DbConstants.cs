/*
 * Shared constants: permission scope strings, fixed numeric IDs and the Sport enum, whose explicit
 * values skip numbers.
 */
namespace Pelberia.VideoExpress.Model
{
#pragma warning disable CS1591
	public static class DbConstants
	{
		public static class Scopes
		{
			public const string Admin = "videoexpress_admin";
			public const string VideoExpressDownload = "video_express_download";
			public const string VideoExpressUpload = "video_express_upload";
			public const string BypassCFRules = "videoexpress_bypass_cf_rules";
		}

		public const int BOX_SCORES_UPLOAD_STATUS_ID = 29;
		public const int ExternalCustomerUserTypeID = 1;
		public const int DALTATO_TEAM_ID = 17149;
	}

	public enum Sport
	{
		None = 0,
		Basketball = 1,
		Baseball = 2,
		Hockey = 4,
		Softball = 10,
		/// <summary>
		/// Unnumbered members follow Softball, so CricketODI is 11, CricketTest 12, Golf 13 and MBK
		/// 14.
		/// </summary>
		CricketODI,
		CricketTest,
		Golf,
		MBK
	}
#pragma warning restore CS1591
}
