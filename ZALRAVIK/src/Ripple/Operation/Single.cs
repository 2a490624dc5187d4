/*
 * Lazily creates one shared T for each closed generic type and hands the same object back on later
 * calls, doing the null check and the construction while holding a lock on T's Type object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
/// <summary>
/// 通用单例
/// </summary>
namespace Ripple.Operation
{
    public class Single<T> where T : new()
    {
        static T _instance;

        /// <summary>
        /// 单例
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T instance()
        {
            System.Type type = typeof(T);
            // Any other code that locks the same Type object will wait on this call, and this call
            // will wait on it.
            Monitor.Enter(type);
            try
            {
                if (_instance == null)
                {
                    _instance = new T();
                }
            }
            finally
            {
                Monitor.Exit(type);
            }
            return _instance;
        }
    }
}
