using System;
using System.IO;

using Newtonsoft.Json;
using Serilog;
using Pelberia.VideoExpress.Model;
using Pelberia.VideoExpress.Model.Interfaces;

namespace Pelberia.VideoExpress.Services
{
    /// <summary>
    /// Allows the management of user preferences.
    /// </summary>
    public sealed class UserPreferencesService : IUserPreferencesService
    {
        /// <summary>
        /// Provides the preferences file path and the default rip folder.
        /// </summary>
        private IConfigurationService _configurationService;
        private bool _DoNotShowUploadRemindersAgain;
        private bool _DoNotShowUploadInstructionsAgain;
        [Obsolete("Remove when switch to Identity Server.")]
        private string _UserName;
        [Obsolete("Remove when switch to Identity Server.")]
        private string _Token;
        private int _TotalCameraAngles;
        private string _RipDirectory;
        private bool _RipFiles;
        private Sport _sport;
        private string _displayTimeZone;

        /// <summary>
        /// The four placeholders match the class, method, time and message arguments passed to each
        /// log call.
        /// </summary>
        private readonly string LogTemplate = "{Class}.{Method}@{Time}: {Message}";

        /// <summary>
        /// Initializes a new instance of the UserPreferencesService class.
        /// </summary>
        /// <param name="configurationService"></param>
        public UserPreferencesService(IConfigurationService configurationService)
        {
            _configurationService = configurationService;
            // Loads in the constructor and writes to fields directly, so the values read from disk
            // are not saved straight back.
            Load();
        }

        /// <summary>
        /// Gets or sets if the user wishes to see upload reminders.
        /// </summary>
        public bool DoNotShowUploadRemindersAgain
        {
            get => _DoNotShowUploadRemindersAgain;
            set
            {
                // Every setter saves only on a real change, and each change rewrites the whole
                // file.
                if (_DoNotShowUploadRemindersAgain != value)
                {
                    _DoNotShowUploadRemindersAgain = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Gets or sets if the user wishes to see upload instructions.
        /// </summary>
        public bool DoNotShowUploadInstructionsAgain
        {
            get => _DoNotShowUploadInstructionsAgain;
            set
            {
                if (_DoNotShowUploadInstructionsAgain != value)
                {
                    _DoNotShowUploadInstructionsAgain = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        [Obsolete("Remove when switch to Identity Server.")]
        public string UserName
        {
            get => _UserName;
            set
            {
                if (_UserName != value)
                {
                    _UserName = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Gets or sets the user Weyes token.
        /// </summary>
        [Obsolete("Remove when switch to Identity Server.")]
        public string Token
        {
            get => _Token;
            set
            {
                if (_Token != value)
                {
                    _Token = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Gets or sets the user's TotalCameraAngles.
        /// </summary>
        public int TotalCameraAngles
        {
            get => _TotalCameraAngles;
            set
            {
                if (_TotalCameraAngles != value)
                {
                    _TotalCameraAngles = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Gets or sets the user's Rip Directory.
        /// </summary>
        public string RipDirectory
        {
            // With no saved folder, the configured upload directory is returned; Save then writes
            // this fallback to the file.
            get => _RipDirectory ?? _configurationService.VideoExpressUploadDirectory;
            set
            {
                if (_RipDirectory != value)
                {
                    _RipDirectory = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Gets or sets the user's RipFiles.
        /// </summary>
        public bool RipFiles
        {
            get => _RipFiles;
            set
            {
                if (_RipFiles != value)
                {
                    _RipFiles = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Gets or sets the saved sport.
        /// </summary>
        public Sport Sport
        {
            get => _sport;
            set
            {
                if (_sport != value)
                {
                    _sport = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Gets or sets the saved tz identifier.
        /// </summary>
        public string DisplayTimeZone
        {
            get => _displayTimeZone;
            set
            {
                if (_displayTimeZone != value)
                {
                    _displayTimeZone = value;
                    Save();
                }
            }
        }

        /// <summary>
        /// Saves the user preferences to disk.
        /// </summary>
        private void Save()
        {
            try
            {
                // Built from the properties, so a null RipDirectory is saved as the configured
                // default.
                UserPreferences userPrefs = new UserPreferences
                {
                    RipDirectory = RipDirectory,
                    DoNotShowUploadInstructionsAgain = DoNotShowUploadInstructionsAgain,
                    DoNotShowUploadRemindersAgain = DoNotShowUploadRemindersAgain,
                    UserName = UserName,
                    Token = Token,
                    TotalCameraAngles = TotalCameraAngles,
                    RipFiles = RipFiles,
                    Sport = Sport,
                    DisplayTimeZone = DisplayTimeZone
                };
                // Overwrites the whole file on each save; a failure is only logged and the values
                // in memory stay changed.
                File.WriteAllText(_configurationService.PreferencesPath, JsonConvert.SerializeObject(userPrefs));
            }
            catch (Exception ex)
            {
                Log.Error(ex, LogTemplate, nameof(UserPreferencesService), nameof(Save), DateTime.Now, "Failed to save preferences " + ex.ToString() + ".");
            }
        }

        /// <summary>
        /// Loads the user preferences from disk.
        /// </summary>
        private void Load()
        {
            try
            {
                // With no file, every preference keeps its type default, and RipDirectory falls
                // back through its getter.
                if (!File.Exists(_configurationService.PreferencesPath))
                {
                    return;
                }
                // An unreadable or malformed file is logged in the catch block, and the fields
                // keep their defaults.
                var userPreferences = JsonConvert.DeserializeObject<UserPreferences>(File.ReadAllText(_configurationService.PreferencesPath));
                _DoNotShowUploadInstructionsAgain = userPreferences.DoNotShowUploadInstructionsAgain;
                _DoNotShowUploadRemindersAgain = userPreferences.DoNotShowUploadRemindersAgain;
                _UserName = userPreferences.UserName;
                _Token = userPreferences.Token;
                _TotalCameraAngles = userPreferences.TotalCameraAngles;
                // Stores the default folder in the field, so an old file without a folder loads as
                // if the default had been chosen.
                _RipDirectory = userPreferences.RipDirectory ?? _configurationService.VideoExpressUploadDirectory;
                _RipFiles = userPreferences.RipFiles;
                _sport = userPreferences.Sport;
                _displayTimeZone = userPreferences.DisplayTimeZone;
            }
            catch (Exception ex)
            {
                Log.Error(ex, LogTemplate, nameof(UserPreferencesService), nameof(Load), DateTime.Now, "Failed to load preferences " + ex.ToString() + ".");
            }
        }
    }

    /// <summary>
    /// Provides all user preferences.
    /// </summary>
    public class UserPreferences
    {
        /// <summary>
        /// Gets or sets if the user wishes to see upload reminders.
        /// </summary>
        public bool DoNotShowUploadRemindersAgain { get; set; }

        /// <summary>
        /// Gets or sets if the user wishes to see upload instructions.
        /// </summary>
        public bool DoNotShowUploadInstructionsAgain { get; set; }

        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        [Obsolete("Remove when switch to Identity Server.")]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the user Weyes token.
        /// </summary>
        [Obsolete("Remove when switch to Identity Server.")]
        public string Token { get; set; }

        /// <summary>
        /// Gets or sets the user's TotalCameraAngles.
        /// </summary>
        public int TotalCameraAngles { get; set; }

        /// <summary>
        /// Gets or sets the user's RipDirectory.
        /// </summary>
        public string RipDirectory { get; set; }

        /// <summary>
        /// Gets or sets the user's RipFiles.
        /// </summary>
        public bool RipFiles { get; set; }

        /// <summary>
        /// Gets or sets the saved sport.
        /// </summary>
        public Sport Sport { get; set; }

        /// <summary>
        /// Gets or sets the saved tz identifier.
        /// </summary>
        public string DisplayTimeZone { get; set; }
    }
}
