using BelvoTo.Utilities;

namespace BelvoTo.ContentSystem
{
    /// <summary>The content loader of the scene: a space has completely loaded when the space manager has loaded it.</summary>
    public class ContentSystemLoader : ContentSystemLoaderBase
    {
        private void OnEnable()
        {
            MonoSingleton<ContentSpaceManager>.Instance.ContentSpaceLoaded += OnContentSpaceLoaded;
        }

        private void OnDisable()
        {
            var manager = MonoSingleton<ContentSpaceManager>.SafeInstance;
            if (manager != null)
            {
                manager.ContentSpaceLoaded -= OnContentSpaceLoaded;
            }
        }

        private void OnContentSpaceLoaded(ContentSpace space)
        {
            LoadingProcessComplete();
        }
    }
}
