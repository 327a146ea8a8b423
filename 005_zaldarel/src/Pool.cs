/*
 * Reuses objects made by an init factory. Get takes pooled objects until one passes isAvailable,
 * disposing each one that fails, and calls init when the pool runs dry. Return pools objects that
 * are still available and disposes the rest. Do wraps a Get/Return pair around a callback and
 * disposes the object instead of returning it if the callback throws. Dispose releases every
 * pooled object and nulls the set and delegates, so the pool is unusable afterwards.
 */
using System;
using System.Collections.Generic;

namespace zaldarel
{
    public class Pool<T> : IPool<T>
    {
        protected Func<T> init;
        protected Func<T, bool> isAvailable;
        protected Action<T> dispose;
        protected HashSet<T> pool = new HashSet<T>();
        public Pool(Func<T> init, Func<T, bool> isAvailable = null, Action<T> dispose = null)
        {
            this.init = init;
            this.isAvailable = isAvailable ?? ((a) => true);
            this.dispose = dispose ?? ((t) => { });
        }
        public T Get
        {
            get
            {
                lock (pool)
                {
                    // Each pass removes one element and breaks out of foreach right away, because
                    // changing a HashSet invalidates its enumerator. The while loop restarts
                    // enumeration until an available object is found or the set is empty.
                    while (pool.Count != 0) foreach (var o in pool) { pool.Remove(o); if (isAvailable(o)) return o; dispose(o); break; }
                    // A throwing factory yields default(T) rather than an exception.
                    try { return init(); } catch (Exception) { return default(T); }
                }
            }
        }
        public void Return(T o)
        {
            // Default values, such as the default(T) Get returns after a failed init, are dropped
            // instead of pooled.
            if (EqualityComparer<T>.Default.Equals(o, default(T))) return;
            if (isAvailable(o)) { lock (pool) pool.Add(o); }
            else dispose(o);
        }
        public void Do(Action<T> action)
        {
            var o = (T)Get;
            try { action(o); } catch (Exception e) { dispose(o); throw e; }
            Return(o);
        }
        public R Do<R>(Func<T, R> func)
        {
            var o = (T)Get;
            R r;
            try { r = func(o); } catch (Exception e) { dispose(o); throw e; }
            Return(o);
            return r;
        }
        public void Dispose()
        {
            lock (pool)
            {
                foreach (var o in pool) dispose(o);
                pool.Clear();
                pool = null;
                init = null;
                isAvailable = null;
                dispose = null;
            }
        }
    }
}
