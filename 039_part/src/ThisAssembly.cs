using System;

[System.CodeDom.Compiler.GeneratedCodeAttribute("Nerdbank.GitVersioning.Tasks", "3.9.50.28654")]
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
internal static class ThisAssembly {

    /// <summary>
    /// The version number for this assembly.
    /// </summary>
    internal const string AssemblyVersion = "18.1.0.0";

    /// <summary>
    /// The commit date (with a UTC offset) for the last commit to touch the version.txt file.
    /// </summary>
    internal static readonly global::System.DateTime GitCommitDate = new DateTime(year: 2025, month: 12, day: 21, hour: 18, minute: 20, second: 20, kind: DateTimeKind.Utc);

    /// <summary>
    /// The commit ID for the last commit to touch the version.txt file.
    /// </summary>
    internal const string GitCommitId = "d07d551eee92de91e75230eee01733b15c8bbfbc";

    /// <summary>
    /// The commit author date (with a UTC offset) for the last commit to touch the version.txt file.
    /// </summary>
    internal static readonly global::System.DateTime GitCommitAuthorDate = new DateTime(year: 2025, month: 12, day: 21, hour: 18, minute: 20, second: 20, kind: DateTimeKind.Utc);

    /// <summary>
    /// Indicates whether this build is a prerelease version.
    /// </summary>
    internal const bool IsPrerelease = false;

    /// <summary>
    /// Indicates whether this build is a public release.
    /// </summary>
    internal const bool IsPublicRelease = true;

    /// <summary>
    /// The file version for this assembly.
    /// </summary>
    internal const string AssemblyFileVersion = "18.1.1.53373";

    /// <summary>
    /// The informational version for this assembly.
    /// </summary>
    internal const string AssemblyInformationalVersion = "18.1.1+d07d551eee";

    /// <summary>
    /// The configuration for this build (e.g. Debug, Release).
    /// </summary>
    internal const string AssemblyConfiguration = "Release";

    /// <summary>
    /// The title of this assembly.
    /// </summary>
    internal const string AssemblyTitle = "Splat.Serilog";

    /// <summary>
    /// The root namespace for this assembly
    /// </summary>
    internal const string RootNamespace = "Splat";

    /// <summary>
    /// The project name
    /// </summary>
    internal const string AssemblyName = "Splat.Serilog";
}
