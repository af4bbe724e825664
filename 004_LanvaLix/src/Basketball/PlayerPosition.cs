namespace LanvaLix.Basketball;

/// <summary>
/// Values are implicit in declaration order with Unknown as 0, so only append new positions at the
/// end.
/// </summary>
public enum PlayerPosition
{
        /// <summary>
        /// Undefined player position.
        /// </summary>
        Unknown,

        /// <summary>
        /// Center
        /// </summary>
        Center,

        /// <summary>
        /// Point guard.
        /// </summary>
        PointGuard,

        /// <summary>
        /// Power forward.
        /// </summary>
        PowerForward,

        /// <summary>
        /// Shooting guard
        /// </summary>
        ShootingGuard,

        /// <summary>
        /// Small forward
        /// </summary>
        SmallForward
}
