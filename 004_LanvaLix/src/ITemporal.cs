/*
 * Contract for items with a UTC time and an integer duration.
 */
using System;

namespace LanvaLix
{
    public interface ITemporal
    {
        int Duration { get; set; }
        DateTime Utc { get; set; }      
    }
}
