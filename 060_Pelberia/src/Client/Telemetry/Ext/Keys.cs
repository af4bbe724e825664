namespace Pelberia.Client.Telemetry.Ext;

/// <summary>
/// Telemetry names grouped by use: activity source scopes, resource values, attribute keys and
/// activity names.
/// </summary>
public static class Keys
{
    public static class Scopes
    {
        /// <summary>
        /// A specific tagged activity source for tracing usage analytics
        /// </summary>
        public static readonly string Analytics = "app.analytics";

        /// <summary>
        /// A specific tagged activity source for tracing application observability metrics
        /// </summary>
        public static readonly string Observability = "app.observability";
    }

    /// <summary>
    /// ServiceName and ServiceNamespace hold the values themselves, while DeploymentEnvironmentName
    /// holds a key name.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// A required identifier for the service name that is being traced. For this client, use: "editor-client"
        /// </summary>
        public static readonly string ServiceName = "editor-client";

        /// <summary>
        /// A required key for the service namespace, for logical grouping of services. All our clients use: "pelberia".
        /// </summary>
        public static readonly string ServiceNamespace = "pelberia";
        /// <summary>
        /// A required key for the environment the service is running in.
        /// </summary>
        public static readonly string DeploymentEnvironmentName = "deployment.environment.name";
    }

    public static class Properties
    {
        /// <summary>
        /// Same string as EventDescription below, so both names write the same attribute.
        /// </summary>
        public static readonly string Description = "event.description";
        /// <summary>
        /// Same string as EventFeature below, so both names write the same attribute.
        /// </summary>
        public static readonly string Feature = "event.feature";

        #region Telemetry Traces Keys
        /// <summary>
        /// OpenTelemetry required: Unique name for the event type
        /// </summary>
        public static readonly string EventName = "event.name";
        /// <summary>
        /// OpenTelemetry required: Status code for the event type, which must be 'OK', 'ERROR', or 'UNSET'.
        /// </summary>
        public static readonly string EventStatusCode = "event.status_code";

        /// <summary>
        /// Pelberia custom: Snapshot description for the event.
        /// </summary>
        public static readonly string EventDescription = "event.description";

        /// <summary>
        /// Pelberia custom: Snapshot feature identifier for the event.
        /// </summary>
        public static readonly string EventFeature = "event.feature";

        /// <summary>
        /// Pelberia custom: Time of completion for an activity (open, close, save, minimize, show) event span payloads.
        /// </summary>
        public static readonly string ActivityDurationMs = "activity.duration_ms";
        /// <summary>
        /// OpenTelemetry optional: Description of an event's status, meant to be used when 'EventStatusCode' is 'ERROR'.
        /// </summary>
        public static readonly string EventStatusDescription = "event.status_description";

        /// <summary>
        /// A tracing key for the current app session for all telemetry records in the current client runtime. This identifier has no business logic, and is used for debugging and correlate traces. This value is not stored on the cloud persistence layer, or inside local client telemetry storage, or considered personally-identifiable information.
        /// </summary>
        public static readonly string SessionId = "session.id";

        #endregion

        #region Operating System and Hardware keys
        /// <summary>
        /// A detailed description of the the operating system, which may include edition, version, and patch details. Examples: "Windows 11 Pro 10.0.26100", "Ubuntu 14.04", "Darwin Kernel Version 14.5.0".
        /// </summary>
        public static readonly string OsDescription = "os.description";

        /// <summary>
        /// A type of OS platform used by the host, which should be 'windows', 'linux', or 'darwin' according to dotnet runtime.
        /// </summary>
        public static readonly string OsType = "os.type";

        /// <summary>
        /// CPU architecture for the host computer running the app, according to dotnet runtime: X86, X64, Arm, Arm64, Wasm, S390x, LoongArch64, Armv6, or Ppc64le.
        /// </summary>
        public static readonly string HostArch = "host.arch";

        /// <summary>
        /// A unique serial identifier assigned to the host computer running the app, which should be rarely updated for a specific hardware device. 
        /// </summary>
        public static readonly string HostId = "host.id";

        /// <summary>
        /// The resolution of the main display on the host device. Examples: '1920x1080' or '4K'.
        /// </summary>
        public static readonly string HostScreenResolution = "host.screen.resolution";

        /// <summary>
        /// The floating point value that describes how the main display is scaled on the host device. Examples: '1.0' or '1.5'.
        /// </summary>
        public static readonly string HostScreenRenderScale = "host.screen.render_scale";

        /// <summary>
        /// The file path that is used to look for app update payloads.
        /// </summary>
        public static readonly string HostUpdateUrl = "host.update_url";

        /// <summary>
        /// The type of runtime installer used by the client, which depends on the host operating system. On windows: "inno setup", "msix", "portable", or "unknown". Not applicable on mac or linux.
        /// </summary>
        public static readonly string HostInstallType = "host.install_type";
        #endregion

        /// <summary>
        /// The Pelberia platform's unique identifier for the user that is logged into the current client runtime.
        /// </summary>
        public static readonly string UserId = "user.id";
        /// <summary>
        /// The Pelberia specific team id associated with the current scope of usage data.
        /// </summary>
        public static readonly string UserTeamId = "user.team.id";
        /// <summary>
        /// The human-friendly name of the sport team associated with the current scope of usage data.
        /// </summary>
        public static readonly string UserTeam = "user.team.name";
        /// <summary>
        /// The Pelberia specific league id for the team associated with the current scope of usage data.
        /// </summary>
        public static readonly string UserTeamLeagueId = "user.league.id";
        /// <summary>
        /// The human-friendly name for of the sport league for the team associated with the current scope of usage data.
        /// </summary>
        public static readonly string UserSportLeague = "user.league.name";
        /// <summary>
        /// The Pelberia specific id for the team's conference within their league.
        /// </summary>
        public static readonly string UserTeamConferenceId = "user.conference.id";
        /// <summary>
        /// The human-friendly name for the team's conference within their league.
        /// </summary>
        public static readonly string UserSportConference = "user.conference.name";
        /// <summary>
        /// The Pelberia specific id for the team's division within their conference.
        /// </summary>
        public static readonly string UserTeamDivisionId = "user.division.id";
        /// <summary>
        /// The human-friendly name for the team's division within their conference.
        /// </summary>
        public static readonly string UserSportDivision = "user.division.name";
        /// <summary>
        /// The Pelberia specific id for the team's sport.
        /// </summary>
        public static readonly string UserSportId = "user.sport.id";
        /// <summary>
        /// The human-friendly name for the team's sport.
        /// </summary>
        public static readonly string UserSportCurrent = "user.sport.current";
        /// <summary>
        /// The human-friendly name for the branding that is applied to the client's UI, which impacts colors, icons, and content.
        /// </summary>
        public static readonly string UserBranding = "user.branding.name";
    }

    /// <summary>
    /// Activity names, used as the event name when starting or tagging activities.
    /// </summary>
    public static class Activities
    {
        public static class App
        {
            /// <summary>
            /// The editor-client app has started
            /// </summary>
            public static readonly string Start = "app.start";

            /// <summary>
            /// The user has successfully authenticated through the login process.
            /// </summary>
            public static readonly string Login = "app.login";
            /// <summary>
            /// The user requested to log out and close the app.
            /// </summary>
            public static readonly string Logout = "app.logout";
        }
    }
}
