/*
 * Base for navigation inputs: Init keeps the common setup for subclasses, which each implement
 * player placement.
 */
using Pelberia.Common.Setup;
using UnityEngine;

public abstract class NavigationInputBase : MonoBehaviour
{
    protected CommonSetupScript _commonSetup;
    public virtual void Init(CommonSetupScript commonSetup)
    {
        _commonSetup = commonSetup;
    }

    public abstract void SetPlayerPlacement(Vector3 footPosition, Vector3 lookDirection);
}
