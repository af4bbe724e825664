/*
 * Shared behaviour for multi-angle sports, built around the user credential. The angle limit comes
 * from the credential or a subclass default. CanViewAngle lets admins see everything, and lets a
 * customer team see angles for its own team only when its limit exceeds the default. Each of the
 * three upload checks fetches a game's files for one angle and keeps either the regular or the
 * AWRE files. When the user cannot view the angle, it narrows them to the user's team before
 * judging. OrderAngles sorts angle IDs by the lowest positive index stored on their files.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Pelberia.VideoExpress.Model.Interfaces;
using Pelberia.VideoExpress.Model.Models;

namespace Pelberia.VideoExpress.Model.Services
{
    internal abstract class MultiAngleServiceBase : ICameraAngleService
    {
        protected readonly IUserService _userService;

        protected abstract int DefaultMaxCameraAngles { get; }

        public abstract Sport Sport { get; }

        #region Constructors

        protected MultiAngleServiceBase(IUserService userService)
        {
            _userService = userService;
        }

        #endregion
        #region Public properties

        public bool IsMultiAngle => true;
        
        /// <summary>
        /// Uses the credential value if present, else the subclass default; e.g. a credential of 3
        /// with default 1 gives 3.
        /// </summary>
        public virtual int MaxCameraAngles => _userService.Credential.MaxCameraAngles.GetValueOrDefault(DefaultMaxCameraAngles);

        public virtual int DefaultCameraAngles => 1;

        #endregion
        #region Public methods

        public virtual IEnumerable<int> GetExpectedOrder(int order, IReadOnlyList<int?> angleIds)
        {
            return Enumerable.Empty<int>();
        }

        public virtual IEnumerable<int> GetAllowedAngles(int order, IEnumerable<int> gameAngleIds)
        {
            return Enumerable.Empty<int>();
        }

        public virtual int? GetDefaultAngle(int order, IEnumerable<int> allowedAngles)
        {
            return allowedAngles.Cast<int?>().FirstOrDefault();
        }

        /// <summary>
        /// Non-admins need a matching team and a limit above the default; e.g. a limit of 3 against
        /// a default of 1, with the same team, gives true.
        /// </summary>
        public virtual bool CanViewAngle(int angleId, int teamId)
        {
            if(_userService.Credential.IsAdmin)
            {
                return true;
            }
            
            return _userService.Credential.CustomerTeamID == teamId && this.MaxCameraAngles > this.DefaultMaxCameraAngles;
        }

        /// <summary>
        /// False when the list is empty or the first entry's Value is zero. Later entries are not
        /// checked.
        /// </summary>
        public virtual bool? Validate(IReadOnlyList<KeyValuePair<int, int>> filesCountByAngle)
        {
            if(!filesCountByAngle.Any())
            {
                return false;
            }

            if(filesCountByAngle[0].Value == 0)
            {
                return false;
            }

            return true;
        }

        public virtual IReadOnlyList<int?> OrderAngles(IEnumerable<GameRawVideoFileModel> files)
        {
            if(files == null)
            {
                throw new ArgumentNullException(nameof(files));
            }
            
            var result = new List<int?>();
            
            // Gaps between indexes are not padded, so indexes 1 and 3 give two consecutive
            // entries. Groups with no positive index get int.MaxValue and sort last, keeping their
            // grouping order among themselves.
            foreach(var angle in files.GroupBy(a => a.AngleID).ToDictionary(g => (int)g.Key, g => g.ToArray()).Select(p => Tuple.Create(p.Key, GetAngleIndex(p.Value))).OrderBy(p => p.Item2))
            {
                result.Add(angle.Item1);
            }
            
            return result;
        }

        public bool IsUploadComplete(GameAnglesModel gameAngles, int angleId)
        {
            var files = gameAngles.GetFiles(angleId).Where(f => f.IsAWRE == false);
            
            // Team 0 is passed, so a non-admin passes only when their CustomerTeamID is 0 and
            // their limit exceeds the default. Otherwise only files of the user's team remain.
            if (!CanViewAngle(angleId, 0))
            {
                files = files.Where(f => _userService.Credential?.CustomerTeamID == f.TeamId).ToArray(); // hide others teams HD
            }
            
            // An angle with no remaining files counts as not complete, rather than trivially
            // complete.
            if(files.Any())
            {
                return files.All(f => f.Percent >= 100);
            }

            return false;
        }

        public bool IsUploadIncomplete(GameAnglesModel gameAngles, int angleId)
        {
            var files = gameAngles.GetFiles(angleId).Where(f => f.IsAWRE == false);
            
            if (!CanViewAngle(angleId, 0))
            {
                files = files.Where(f => _userService.Credential?.CustomerTeamID == f.TeamId).ToArray(); // hide others teams HD
            }
            
            // The IsAWRE test repeats the earlier filter. Any regular file below 100 percent makes
            // the upload incomplete, and an empty set gives false.
            if (files.Any(f => f.Percent < 100 && !f.IsAWRE))
            {
                return true;
            }

            return false;
        }
        
        public bool IsAWREAvailable(GameAnglesModel gameAngles, int angleId)
        {
            // Only AWRE files count here, the opposite filter to the two upload checks.
            var files = gameAngles.GetFiles(angleId).Where(f => f.IsAWRE);
            
            if (!CanViewAngle(angleId, 0))
            {
                files = files.Where(f => _userService.Credential?.CustomerTeamID == f.TeamId).ToArray(); // hide others teams HD
            }
            
            if (files.Any())
            {
                return true;
            }

            return false;
        }
        #endregion
        #region Protected methods

        /// <summary>
        /// Zero and negative indexes are ignored; e.g. indexes 0, 3, 2 give 2, and all zeros give
        /// int.MaxValue.
        /// </summary>
        protected int GetAngleIndex(IEnumerable<GameRawVideoFileModel> files)
        {
            return files.Select(f => Convert.ToInt32(f.AngleIndex)).Where(v => v > 0).DefaultIfEmpty(int.MaxValue).Min();
        }
        
        /// <summary>
        /// No limit on files per angle unless a subclass overrides this.
        /// </summary>
        public virtual int GetMaxFilesForAngle(int angleId)
        {
            return int.MaxValue;
        }

        #endregion
    }
}
