using Synergy.StateManager;

namespace Modules.SynergyXR_SynergyAppState.Scripts.ModelLayerState
{
    /// <summary>
    /// A model viewer's layer state: whether its layer panel has built the model's layer list, and the panel that
    /// handles the state's callbacks.
    /// </summary>
    public class ModelLayerState : StateHolder<ModelLayerState>
    {
        public ICallbackHandler CallbackHandler;

        public StateField<bool> HasBuiltModel = new StateField<bool>(false, nameof(HasBuiltModel));
    }

    /// <summary>The handler of a model layer state's callbacks (the model's layer panel).</summary>
    public interface ICallbackHandler
    {
    }

    /// <summary>What a model layer panel shares with the session: its layers' visibility, handed on compressed.</summary>
    public interface ModelLayerUiNetworkedInterface
    {
    }
}
