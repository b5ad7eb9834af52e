// Stand-in for StrangeIoC: the object pool (IPool, IPoolable, Pool<T>) that pooled commands come from
using System;
using System.Collections.Generic;
using strange.extensions.pool.api;

namespace strange.extensions.pool.api
{
    public interface IPoolable
    {
        void Restore();
    }

    public interface IPool
    {
        object GetInstance();
        void ReturnInstance(object value);
    }
}

namespace strange.extensions.pool.impl
{
    public class Pool<T> : IPool where T : class
    {
        readonly Stack<T> free = new Stack<T>();
        readonly Func<T> make;

        public Pool(Func<T> make)
        {
            this.make = make;
        }

        public int available
        {
            get { return free.Count; }
        }

        public T GetInstance()
        {
            return free.Count > 0 ? free.Pop() : make();
        }

        object IPool.GetInstance()
        {
            return GetInstance();
        }

        // A returned instance is restored to its clean state and handed out again later.
        public void ReturnInstance(object value)
        {
            (value as IPoolable)?.Restore();
            free.Push((T)value);
        }
    }
}
