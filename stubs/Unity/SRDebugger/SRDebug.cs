// Stand-in for SRDebugger (Stompy Robot; namespaces StompyRobot.SRDebugger and .Services): the debug service that shows
// and hides the in-game debug panel. The panel is an empty canvas object: it is created on first show, kept active while
// shown, and turned to a world-space canvas on request.
using StompyRobot.SRDebugger.Services;
using UnityEngine;

namespace StompyRobot.SRDebugger
{
    public static class SRDebug
    {
        public static IDebugService Instance { get; } = new DebugService();
    }
}

namespace StompyRobot.SRDebugger.Services
{
    public interface IDebugService
    {
        bool IsDebugPanelVisible { get; }
        void ShowDebugPanel(bool requireEntryCode = true);
        void HideDebugPanel();
        RectTransform EnableWorldSpaceMode();
    }

    internal class DebugService : IDebugService
    {
        private GameObject m_Panel;

        public bool IsDebugPanelVisible => m_Panel != null && m_Panel.activeSelf;

        private GameObject Panel()
        {
            if (m_Panel == null)
            {
                m_Panel = new GameObject("SRDebugger", typeof(RectTransform));
                m_Panel.AddComponent<Canvas>();
                Object.DontDestroyOnLoad(m_Panel);
            }
            return m_Panel;
        }

        public void ShowDebugPanel(bool requireEntryCode = true) => Panel().SetActive(true);

        public void HideDebugPanel()
        {
            if (m_Panel != null)
                m_Panel.SetActive(false);
        }

        public RectTransform EnableWorldSpaceMode()
        {
            GameObject panel = Panel();
            panel.GetComponent<Canvas>().renderMode = RenderMode.WorldSpace;
            return (RectTransform)panel.transform;
        }
    }
}
