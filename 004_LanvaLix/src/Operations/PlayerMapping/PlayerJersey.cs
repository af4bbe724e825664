#nullable disable
using System;

namespace LanvaLix.Operations.PlayerMapping;

/// <summary>
/// Represents a player's jersey with validity information
/// </summary>
public class PlayerJersey
{
    /// <summary>
    /// The jersey number.
    /// </summary>
    public string Jersey { get; set; }

    /// <summary>
    /// The date and time from which this jersey is valid.
    /// </summary>
    public DateTime? ValidFrom { get; set; }

    /// <summary>
    /// The date and time until which this jersey is valid.
    /// </summary>
    public DateTime? ValidTo { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="PlayerJersey"/> class.
    /// </summary>
    public PlayerJersey()
    {
    }
}
