/*
 * Shared player controls: asynchronous play and pause, plus replay with an optional play request.
 */
using System.Threading.Tasks;

namespace Pelberia.Editor.Infrastructure.Interfaces;

public interface IMediaPlayerCommonControl
{
    Task Play();
    Task Pause();
    void Replay(bool requestPlay);
}
