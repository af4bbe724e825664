using System;

namespace TelvaRia.Model  
{
    /// <summary>
    /// Represents the application components.
    /// </summary>
    [Flags]
    public enum AppComponent
    {
        /// <summary>
        /// These are flags that can be combined; None is 0.
        /// </summary>
        None = 0,

        Pcla = 1,

        Mgsc = 2,

        Shared = 4,
    }
}
