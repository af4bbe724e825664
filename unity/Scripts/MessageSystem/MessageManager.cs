namespace MessageSystem
{
    /// <summary>The message system's entry point; the app initialises it once before the localisation starts.</summary>
    public static class MessageManager
    {
        public static bool IsInitialized { get; private set; }

        public static void Initialize()
        {
            IsInitialized = true;
        }
    }
}
