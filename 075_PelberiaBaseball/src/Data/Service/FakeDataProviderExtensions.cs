/*
 * Holds one shared Random in a static field, which stays null until something assigns it.
 */
using System;

namespace Pelberia.Baseball.Data.Service;

internal static class FakeDataProviderExtensions
{
    public static Random Randomizer;
}
