using System;
using System.Collections;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace CielaSpike
{
    /// <summary>
    /// A coroutine run as a task: Unity drives it with StartCoroutine; after <c>yield return Ninja.JumpBack</c>
    /// its steps run on a worker thread, after <c>yield return Ninja.JumpToUnity</c> on the main thread again.
    /// </summary>
    public class Task : IEnumerator
    {
        private readonly IEnumerator _routine;
        private object _current;
        private volatile bool _onWorker;
        private volatile bool _done;
        private ExceptionDispatchInfo _error;

        /// <summary>Wraps the routine; it starts when the task is passed to StartCoroutine.</summary>
        public Task(IEnumerator routine)
        {
            _routine = routine;
        }

        /// <summary>What Unity waits on before the next step; null (one frame) while the worker runs.</summary>
        public object Current => _current;

        /// <summary>Runs the routine's main-thread steps up to its next wait; false once the routine has ended.</summary>
        public bool MoveNext()
        {
            _current = null;
            if (_onWorker) return true;
            if (_error != null)
            {
                ExceptionDispatchInfo e = _error;
                _error = null;
                e.Throw();
            }
            while (!_done)
            {
                if (!_routine.MoveNext())
                {
                    _done = true;
                    break;
                }
                object yielded = _routine.Current;
                if (yielded == Ninja.JumpToUnity) continue;
                if (yielded == Ninja.JumpBack)
                {
                    _onWorker = true;
                    ThreadPool.QueueUserWorkItem(_ => RunOnWorker());
                    return true;
                }
                _current = yielded;
                return true;
            }
            return false;
        }

        /// <summary>Resets the routine, where it allows that.</summary>
        public void Reset() => _routine.Reset();

        // Steps the routine on a worker thread until it yields Ninja.JumpToUnity or ends; other yields do not wait.
        private void RunOnWorker()
        {
            try
            {
                while (true)
                {
                    if (!_routine.MoveNext())
                    {
                        _done = true;
                        break;
                    }
                    if (_routine.Current == Ninja.JumpToUnity) break;
                }
            }
            catch (Exception e)
            {
                _error = ExceptionDispatchInfo.Capture(e);
                _done = true;
            }
            _onWorker = false;
        }
    }
}
