/*
 * Fallback service for a single angle. It reports one camera angle, offers no angles and no
 * expected order, and answers every upload and viewing question with false. Validation and
 * default-angle choice return null, so they give no verdict.
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Model.Services
{
    internal sealed class DefaultCameraAngleService : ICameraAngleService
    {
        #region Constructors

        internal DefaultCameraAngleService(Sport sport)
        {
            Sport = sport;
        }

        #endregion
        #region Public properties

        public Sport Sport { get; }

        public bool IsMultiAngle => false;

        public int MaxCameraAngles => 1;

        public int DefaultCameraAngles => 1;

        #endregion

        #region Public methods

        /// <summary>
        /// Returns an empty list whatever files are passed, so callers see no ordered angles.
        /// </summary>
        public IReadOnlyList<int?> OrderAngles(IEnumerable<GameRawVideoFileModel> filesByAngle)
        {
            return new int?[0];
        }

        public IEnumerable<int> GetAllowedAngles(int order, IEnumerable<int> gameAngleIds)
        {
            return Enumerable.Empty<int>();
        }

        public bool IsUploadComplete(GameAnglesModel game, int angleId)
        {
            return false;
        }
        
        public bool IsUploadIncomplete(GameAnglesModel game, int angleId)
        {
            return false;
        }
        
        public bool IsAWREAvailable(GameAnglesModel game, int angleId)
        {
            return false;
        }

        /// <summary>
        /// Null rather than true or false, meaning this service gives no verdict on the files.
        /// </summary>
        public bool? Validate(IReadOnlyList<KeyValuePair<int, int>> filesCountByAngle)
        {
            return null;
        }
        
        /// <summary>
        /// No slot has a default angle here.
        /// </summary>
        public int? GetDefaultAngle(int order, IEnumerable<int> allowedAngles)
        {
            return null;
        }

        public bool CanViewAngle(int angleId, int teamId)
        {
            return false;
        }
        
        public IEnumerable<int> GetExpectedOrder(int order, IReadOnlyList<int?> angleIds)
        {
            return Enumerable.Empty<int>();
        }

        /// <summary>
        /// No per-angle file limit: every angle allows int.MaxValue files.
        /// </summary>
        public int GetMaxFilesForAngle(int angleId)
        {
            return int.MaxValue;
        }

        #endregion
    }
}
