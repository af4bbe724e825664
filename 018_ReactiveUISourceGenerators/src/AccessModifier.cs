namespace ReactiveUI.SourceGenerators;

/// <summary>
/// A type access modifier.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("ReactiveUI.SourceGenerators.ReactiveGenerator", "3.0.0.0")]
internal enum AccessModifier : int
{
    /// <summary>
    /// Public Modifier.
    /// </summary>
    Public = 0,

    /// <summary>
    /// Protected Modifier.
    /// </summary>
    Protected = 1,

    /// <summary>
    /// Internal Modifier.
    /// </summary>
    Internal = 2,

    /// <summary>
    /// Private Modifier.
    /// </summary>
    Private = 3,

    /// <summary>
    /// Internal Protected Modifier.
    /// </summary>
    InternalProtected = 4,

    /// <summary>
    /// Private Protected Modifier.
    /// </summary>
    PrivateProtected = 5,

    /// <summary>
    /// Init Protected Modifier.
    /// </summary>
    Init = 6
}
