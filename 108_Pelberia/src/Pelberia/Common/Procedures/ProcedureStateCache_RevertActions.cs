/*
 * Undo steps gathered in a revert record. Each subclass destroys the object or component it was
 * given at most once, and skips it if Unity already reports it as destroyed.
 */
using UnityEngine;

namespace Pelberia.Common.Procedures
{
  /// <summary>
  /// Revert receives the player, but the two implementations below ignore it.
  /// </summary>
  public abstract class RevertAction
  {
    public abstract void Revert(ProcedurePlayer player);
  }

  public class RevertCreateGameObject : RevertAction
  {
    private GameObject _gameObject;

    public RevertCreateGameObject(GameObject gameObject)
    {
      _gameObject = gameObject;
    }

    public override void Revert(ProcedurePlayer player)
    {
      if (_gameObject != null)
      {
        Object.Destroy(_gameObject);
        _gameObject = null;
      }
    }
  }

  public class RevertAddComponent<T> : RevertAction where T : Component
  {
    private T _component;

    public RevertAddComponent(T component)
    {
      _component = component;
    }

    public override void Revert(ProcedurePlayer player)
    {
      if (_component != null)
      {
        Object.Destroy(_component);
        _component = null;
      }
    }
  }
}
