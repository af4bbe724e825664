/*
 * Narrows the base pitch-result drawing to swing results. It supplies an end point only for hits
 * that have a session fall position. It takes the start and end of the hit line from the current
 * Pitch, and pulls a point beyond MLBEndGrassLine back toward the origin.
 */
using System.Linq;

using Avalonia;

using Pelberia.Baseball.Core.UIModel;
using Pelberia.Baseball.Model.Games;
using Pelberia.Baseball.Model.MultiGame;

namespace Pelberia.Baseball.Controls;

public class SwingResultControlEx : PitchResultControlEx
{
  protected override void CalculateEndPoints(IReadOnlyPitch pitch)
  {
    if (pitch != null && pitch.SwingResult.IsHit() && pitch.HasSessionHitFallPosition)
    {
      EndPoints = [new Point(pitch.SessionHitFallPositionX, pitch.SessionHitFallPositionY)];
    }
    else
    {
      EndPoints = Enumerable.Empty<Point>();
    }
  }

  protected override void CalculateStartEndPoints(IMultiGameAtBatEvent atBatEventSource,
    out Point startPoint, out Point endPoint)
  {
    if (Pitch == null)
    {
      startPoint = endPoint = default;
    }
    else
    {
      var source = PracticeAtBatEventEx.Create(Pitch);

      startPoint = source.HitFallPositionStart;
      endPoint = source.HitFallPosition;

      // A default start means there is no start point, so the end is shortened instead. The factor
      // 0.85 scales both coordinates: (100, 400) past the line becomes (85, 340).
      if (startPoint == default)
      {
        if (endPoint.Y > MLBEndGrassLine)
        {
          const double backDist = 0.85;
          endPoint = new Point(source.HitFallPosition.X * backDist, source.HitFallPosition.Y * backDist);
        }
      }
      else if (startPoint.Y > MLBEndGrassLine)
      {
        const double backDist = 0.85;
        startPoint = new Point(source.HitFallPositionStart.X * backDist, source.HitFallPositionStart.Y * backDist);
      }
    }
  }
}
