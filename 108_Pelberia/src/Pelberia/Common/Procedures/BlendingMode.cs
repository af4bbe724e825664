namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Tells the shader layering which textures to use and
    /// how to blend them together.
    /// Enum names differ to the material color tag due
    /// to special blender setting.
    /// </summary>
    public enum BlendingMode
    {
        /// <summary>
        /// Selects the blend used by the shader layering.
        /// </summary>
        Alpha,
        Premultiply,
        Additive,
        Multiply,
    }
}
