// Stand-in for StrangeIoC: the promise (IPromise, Promise): Then callbacks run on Dispatch, or at once if already dispatched
using System;
using strange.extensions.promise.api;

namespace strange.extensions.promise.api
{
    public interface IPromise
    {
        IPromise Then(Action action);
        void Dispatch();
    }
}

namespace strange.extensions.promise.impl
{
    public class Promise : IPromise
    {
        Action listeners;
        bool resolved;

        public IPromise Then(Action action)
        {
            if (resolved)
            {
                action();
            }
            else
            {
                listeners += action;
            }
            return this;
        }

        public void Dispatch()
        {
            resolved = true;
            Action l = listeners;
            listeners = null;
            l?.Invoke();
        }
    }
}
