// Stand-in for the RSG promise library (C-Sharp-Promise) that Proyecto26's RestClient returns:
// Then and Catch as the project calls them; a throw inside a Then handler rejects the promise
// that Then returned.
using System;
using System.Collections.Generic;

namespace RSG
{
    public interface IPromise
    {
        IPromise Catch(Action<Exception> onRejected);
    }

    public interface IPromise<T>
    {
        IPromise Then(Action<T> onResolved);
    }

    internal class Promise<T> : IPromise<T>, IPromise
    {
        enum State { Pending, Resolved, Rejected }

        State state = State.Pending;
        T value;
        Exception error;
        readonly List<Action> handlers = new List<Action>();

        public void Resolve(T result)
        {
            value = result;
            Settle(State.Resolved);
        }

        public void Reject(Exception exception)
        {
            error = exception;
            Settle(State.Rejected);
        }

        public IPromise Then(Action<T> onResolved)
        {
            var next = new Promise<object>();
            WhenSettled(() =>
            {
                if (state == State.Rejected)
                {
                    next.Reject(error);
                    return;
                }
                try
                {
                    onResolved(value);
                }
                catch (Exception exception)
                {
                    next.Reject(exception);
                    return;
                }
                next.Resolve(null);
            });
            return next;
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            var next = new Promise<object>();
            WhenSettled(() =>
            {
                // A throw in onRejected escapes to whatever settled this promise and leaves the
                // returned one pending; RSG instead rejects the returned promise with it.
                if (state == State.Rejected)
                    onRejected(error);
                next.Resolve(null);
            });
            return next;
        }

        void WhenSettled(Action handler)
        {
            if (state == State.Pending)
                handlers.Add(handler);
            else
                handler();
        }

        /// <summary>
        /// The state is not checked, so a second Resolve or Reject settles again; RSG throws on it.
        /// </summary>
        void Settle(State settled)
        {
            state = settled;
            foreach (Action handler in handlers)
                handler();
            handlers.Clear();
        }
    }
}
