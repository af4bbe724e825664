/*
 * Holds the URI scheme, query parameter names and action names that the communication services use
 * to build editor URIs.
 */
namespace Pelberia.Client.Communication.Model
{
    public static class Constants
    {
        /// <summary>
        /// Default scheme for every URI sent to the editor; the service constructors take it as an
        /// optional override.
        /// </summary>
        public const string UriScheme = "daltato-editor";

        /// <summary>
        /// Query string keys; the values on the right are the exact names written into the URI, so
        /// changing one changes what the editor receives.
        /// </summary>
        public static class QueryParameters
        {
            public static readonly string EditId = "editId";
            public static readonly string File = "file";
            public static readonly string AssetId = "assetId";
            public static readonly string AssetTitle = "assetTitle";
            public static readonly string AssetAutoPlay = "assetAutoPlay";
            public static readonly string RecordingSource = "recordingSource";
            public static readonly string AssetSportId = "assetSportId";
            public static readonly string ExpectedAppDataFolder = "expectedAppDataFolder";
            public static readonly string GameId = "game";
            public static readonly string Title = "title";
            public static readonly string IsFakeP1Game = "fake";
        }

        /// <summary>
        /// Action names passed to the URI builder to say which editor operation a URI requests.
        /// </summary>
        public static class Actions
        {
            public static readonly string OpenEdit = "OpenEdit";
            public static readonly string CreateTeamSourceEdit = "CreateTeamSourceEdit";
            public static readonly string AppendAssetToEdit = "AppendAssetToEdit";
        }
    }
}
