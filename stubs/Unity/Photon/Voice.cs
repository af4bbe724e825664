// Stand-in for Photon Voice 2 (namespaces Photon.Voice.Unity and Photon.Voice.PUN): the Recorder component, which the
// scripts only reference. No audio is captured or sent.
namespace Photon.Voice.Unity
{
    public class Recorder : UnityEngine.MonoBehaviour
    {
    }
}

namespace Photon.Voice.PUN
{
    // PUN's voice integration; the scripts import the namespace but use none of its types.
    internal static class NamespacePlaceholder
    {
    }
}
