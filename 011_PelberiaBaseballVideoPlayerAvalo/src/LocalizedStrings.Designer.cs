namespace Pelberia.Baseball.VideoPlayer.Avalonia {
        public static class LocalizedStrings {
        public static string VideoPlayerStopwatch => Pelberia.Baseball.Model.Base.Localization.ResourceManagerExtensions.SafeGetString(Pelberia.Baseball.Model.Base.SharedResourcesManager.Master, "VideoPlayerStopwatch");

        public static string VideoPlayerIn => Pelberia.Baseball.Model.Base.Localization.ResourceManagerExtensions.SafeGetString(Pelberia.Baseball.Model.Base.SharedResourcesManager.Master, "VideoPlayerIn");

        public static string VideoPlayerOut => Pelberia.Baseball.Model.Base.Localization.ResourceManagerExtensions.SafeGetString(Pelberia.Baseball.Model.Base.SharedResourcesManager.Master, "VideoPlayerOut");

        public static string View => Pelberia.Baseball.Model.Base.Localization.ResourceManagerExtensions.SafeGetString(Pelberia.Baseball.Model.Base.SharedResourcesManager.Master, "View");

        public static string VideoPlayerViewOptionShowHeader => Pelberia.Baseball.Model.Base.Localization.ResourceManagerExtensions.SafeGetString(Pelberia.Baseball.Model.Base.SharedResourcesManager.Master, "VideoPlayerViewOptionShowHeader");


        public static string VideoPlayerViewOptionShowFooter => Pelberia.Baseball.Model.Base.Localization.ResourceManagerExtensions.SafeGetString(Pelberia.Baseball.Model.Base.SharedResourcesManager.Master, "VideoPlayerViewOptionShowFooter");

        public static string MoveVideoNote => Pelberia.Baseball.Model.Base.Localization.ResourceManagerExtensions.SafeGetString(Pelberia.Baseball.Model.Base.SharedResourcesManager.Master, "MoveVideoNote");

        public static string AdjustVideo => Pelberia.Baseball.Model.Base.Localization.ResourceManagerExtensions.SafeGetString(Pelberia.Baseball.Model.Base.SharedResourcesManager.Master, "AdjustVideo");

        public static string LeftVideoPlayerSh => Pelberia.Baseball.Model.Base.Localization.ResourceManagerExtensions.SafeGetString(Pelberia.Baseball.Model.Base.SharedResourcesManager.Master, "LeftVideoPlayerSh");

        public static string RightVideoPlayerSh => Pelberia.Baseball.Model.Base.Localization.ResourceManagerExtensions.SafeGetString(Pelberia.Baseball.Model.Base.SharedResourcesManager.Master, "RightVideoPlayerSh");

        public static string AdjustTransparencyVideoNote => Pelberia.Baseball.Model.Base.Localization.ResourceManagerExtensions.SafeGetString(Pelberia.Baseball.Model.Base.SharedResourcesManager.Master, "AdjustTransparencyVideoNote");

        public static string ChangeVideoOpacity => Pelberia.Baseball.Model.Base.Localization.ResourceManagerExtensions.SafeGetString(Pelberia.Baseball.Model.Base.SharedResourcesManager.Master, "ChangeVideoOpacity");

        public static string SliderL => Pelberia.Baseball.Model.Base.Localization.ResourceManagerExtensions.SafeGetString(Pelberia.Baseball.Model.Base.SharedResourcesManager.Master, "SliderL");

        public static string SliderR => Pelberia.Baseball.Model.Base.Localization.ResourceManagerExtensions.SafeGetString(Pelberia.Baseball.Model.Base.SharedResourcesManager.Master, "SliderR");

        public static string ResetAll => Pelberia.Baseball.Model.Base.Localization.ResourceManagerExtensions.SafeGetString(Pelberia.Baseball.Model.Base.SharedResourcesManager.Master, "ResetAll");

        public static string OverlayUppercase => Pelberia.Baseball.Model.Base.Localization.ResourceManagerExtensions.SafeGetString(Pelberia.Baseball.Model.Base.SharedResourcesManager.Master, "OverlayUppercase");

    }
}
