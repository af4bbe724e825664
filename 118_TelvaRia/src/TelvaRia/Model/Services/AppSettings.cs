namespace TelvaRia.Model.Services
{
    /// <summary>
    /// The user's application settings. Null means "not chosen": the platform default applies.
    /// </summary>
    public class AppSettings
    {
        /// <summary>GPU rendering; read at start, so a change takes effect on the next launch.</summary>
        public bool? UseGpu { get; set; }
    }
}
