/*
 * Content entry for equipment, with a flag recording whether it is selected.
 */
using Synergy.Modules;
using Synergy.SynergyAppState;
using UnityEngine;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.InternalBackend;


namespace Pelberia.Common
{
    public class EquipmentDataEntry : ContentDataEntry
    {
        public bool IsSelected;
    }
}
