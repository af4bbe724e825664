using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Synergy.CsharpUtil.AsyncHelpers
{
    /// <summary>
    /// Lets one actor at a time through (a save, a drag): ActorWaitForLock completes with a lock id once the
    /// actor's turn comes, in the order asked, and ActorReleaseLock hands the turn on. After Destroy every
    /// waiting and later actor gets null, which means it must not go on.
    /// </summary>
    public class AsyncActorBlocker
    {
        private readonly Queue<(string id, TaskCompletionSource<string> turn)> _waiting = new Queue<(string, TaskCompletionSource<string>)>();
        private string _holder;
        private bool _destroyed;
        private int _nextId;

        /// <summary>True while an actor holds the lock.</summary>
        public bool IsLocked => _holder != null;

        public Task<string> ActorWaitForLock(string actorName)
        {
            lock (_waiting)
            {
                if (_destroyed) return Task.FromResult<string>(null);
                string id = $"{actorName}#{++_nextId}";
                if (_holder == null)
                {
                    _holder = id;
                    return Task.FromResult(id);
                }
                var turn = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                _waiting.Enqueue((id, turn));
                return turn.Task;
            }
        }

        public void ActorReleaseLock(string lockId)
        {
            TaskCompletionSource<string> next = null;
            string nextId = null;
            lock (_waiting)
            {
                if (lockId == null || lockId != _holder) return;
                _holder = null;
                if (_waiting.Count > 0)
                {
                    (nextId, next) = _waiting.Dequeue();
                    _holder = nextId;
                }
            }
            next?.SetResult(nextId);
        }

        public void Destroy()
        {
            List<TaskCompletionSource<string>> waiting;
            lock (_waiting)
            {
                _destroyed = true;
                _holder = null;
                waiting = new List<TaskCompletionSource<string>>();
                while (_waiting.Count > 0) waiting.Add(_waiting.Dequeue().turn);
            }
            foreach (TaskCompletionSource<string> turn in waiting) turn.SetResult(null);
        }
    }
}
