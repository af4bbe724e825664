/*
 * Live-preview state that overrides no handlers, so every call gets the base behaviour.
 */
namespace Pelberia.SourceManager.VMS.Services.LivePreview;

internal class ShutdownState : LivePreviewStateBase
{
}
