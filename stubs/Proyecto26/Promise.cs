// Stand-in for the RSG promise library, as the game uses it: Then(Action<T>) and Catch(Action<Exception>),
// attachable before or after the promise settles. As in RSG each returns a new promise, so a Catch
// after a Then also gets what the Then handler throws.
using System;
using System.Collections.Generic;

namespace RSG
{
    /// <summary>
    /// Settles only once, by Resolve or Reject; handlers attached while it is pending wait in a
    /// list and run in order when it settles, and handlers attached later run at once.
    /// </summary>
    public interface IPromise<T>
    {
        IPromise<T> Then(Action<T> onResolved);
        IPromise<T> Catch(Action<Exception> onRejected);
    }

    public class Promise<T> : IPromise<T>
    {
        private enum State { Pending, Resolved, Rejected }

        private State state;
        private T value;
        private Exception error;
        private readonly List<Action> waiting = new List<Action>();

        public void Resolve(T value)
        {
            Settle(State.Resolved, value, null);
        }

        public void Reject(Exception error)
        {
            Settle(State.Rejected, default(T), error);
        }

        public IPromise<T> Then(Action<T> onResolved)
        {
            Promise<T> next = new Promise<T>();
            When(() => Run(next, () => onResolved(value), value), () => next.Reject(error));
            return next;
        }

        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            Promise<T> next = new Promise<T>();
            When(() => next.Resolve(value), () => Run(next, () => onRejected(error), default(T)));
            return next;
        }

        private void Settle(State newState, T newValue, Exception newError)
        {
            if (state != State.Pending)
            {
                throw new InvalidOperationException("The promise is already " + state);
            }
            state = newState;
            value = newValue;
            error = newError;
            foreach (Action action in waiting)
            {
                action();
            }
            waiting.Clear();
        }

        private void When(Action onResolved, Action onRejected)
        {
            Action action = () => (state == State.Resolved ? onResolved : onRejected)();
            if (state == State.Pending)
            {
                waiting.Add(action);
            }
            else
            {
                action();
            }
        }

        private static void Run(Promise<T> next, Action handler, T result)
        {
            try
            {
                handler();
            }
            catch (Exception e)
            {
                next.Reject(e);
                return;
            }
            next.Resolve(result);
        }
    }
}
