/*
 * Describes an entity that carries one version number and a separate version for each team id.
 */
using System;
using System.Collections.Generic;

namespace Pelberia.Baseball.Model
{
    public interface IVersionableEntity
    {
        long Version
        { get; set; }

        Dictionary<string, long> VersionByTeamIds
        { get; set; }
    }
}
