/*
 * Extends VideoModel with a broadcast label, a box score flag and a box score ID, and keys rows by
 * GameID instead of the UploadJobID key VideoModel uses. Each new setter returns early on an equal
 * value and otherwise stores it and calls OnPropertyChanged.
 */
using Pelberia.VideoExpress.Model.Models.Attributes;

namespace Pelberia.VideoExpress.Model.Models
{
    public class GameVideoModel : VideoModel
    {
        private string _Broadcast;
        private bool _BoxScores;
        private string _BoxScoreID;

        /// <summary>
        /// Overrides VideoModel's key, so rows of this type are identified by the game they belong
        /// to, not by upload job.
        /// </summary>
        public override string RowKey => FormatKey(nameof(GameID));

        [DataColumnName("strBroadcast")]
        public string Broadcast
        {
            get => _Broadcast;
            set
            {
                if (_Broadcast == value) return;
                _Broadcast = value;
                OnPropertyChanged(nameof(Broadcast));
            }
        }

        [DataColumnName("bBoxScores")]
        public bool BoxScores
        {
            get => _BoxScores;
            set
            {
                if (_BoxScores == value) return;
                _BoxScores = value;
                OnPropertyChanged(nameof(BoxScores));
            }
        }

        /// <summary>
        /// The ID is text, compared by ordinal string equality in the setter. The column name uses
        /// "Id" while the property uses "ID".
        /// </summary>
        [DataColumnName("strBoxScoreId")]
        public string BoxScoreID
        {
            get => _BoxScoreID;
            set
            {
                if (_BoxScoreID == value) return;
                _BoxScoreID = value;
                OnPropertyChanged(nameof(BoxScoreID));
            }
        }
    }
}
