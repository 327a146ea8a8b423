/*
 * Declares a pool that lends and takes back T objects, with callbacks and disposal.
 */
using System;
using System.Collections.Concurrent;

namespace zaldarel
{
	public interface IPool<T>
	{
		T Get{get;}
		void Return(T o);
		void Do(Action<T> action);
		R Do<R>(Func<T, R> func);
		void Dispose();
	}
}
