/*
 * Captures a game object's active flag and, for the Hide and Show styles, the enabled flag of each
 * renderer beneath it, then writes those captured values back on revert.
 */
namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Revert an an action operation on a game object's visibility.
    /// </summary>
    public class RevertGameObjectVisibility : RevertAction
    {
        private UnityEngine.GameObject _target;
        private bool _goActiveState;
        private UnityEngine.Renderer[] _renderers;
        private bool[] _rendererStates;

        public RevertGameObjectVisibility(UnityEngine.GameObject target, VisibilityConfigurationAction configuration)
        {
            _target = target;
            if (_target == null) return;
            _goActiveState = _target.activeSelf;
            // Renderer states are captured only for Hide and Show; for any other style _renderers
            // stays null and Revert restores only the active flag.
            if (configuration.Style == VisibilityConfigurationAction.VisibilityStyle.Hide ||
                configuration.Style == VisibilityConfigurationAction.VisibilityStyle.Show)
            {
                // Passing true also collects renderers on inactive children, and
                // _rendererStates[i] holds the enabled flag of _renderers[i].
                _renderers = target.GetComponentsInChildren<UnityEngine.Renderer>(true);
                _rendererStates = new bool[_renderers.Length];
                for(int i = 0; i < _renderers.Length; i++) _rendererStates[i] = _renderers[i].enabled;
            }
        }

        public override void Revert(ProcedurePlayer player)
        {
            if (_target == null) return;
            if (_target.activeSelf != _goActiveState) _target.SetActive(_goActiveState);
            if (_renderers == null) return;
            for (int i = 0; i < _renderers.Length; i++) _renderers[i].enabled = _rendererStates[i];
        }
    }
}
