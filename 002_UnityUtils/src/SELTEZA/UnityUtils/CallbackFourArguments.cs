/*
 * Binds four leading arguments to a callback ahead of time and returns a smaller delegate that
 * supplies them on each call, followed by whatever arguments the caller passes later. The Action
 * overloads take zero to four trailing arguments, and the Func overloads do the same while passing
 * the callback's result back. Each call to Create captures its own four values, so delegates built
 * by separate calls never share them.
 */
using System;
using UnityEngine;

namespace SELTEZA.UnityUtils
{
    public static class Callback<F1, F2, F3, F4>
    {
        /// <summary>
        /// A null callback is not checked here, so the failure appears only when the returned
        /// delegate is invoked.
        /// </summary>
        public static Action Create(Action<F1, F2, F3, F4> callback, F1 f1, F2 f2, F3 f3, F4 f4)
        {
            return delegate
            {
                callback(f1, f2, f3, f4);
            };
        }

        /// <summary>
        /// Trailing arguments go after the bound ones: with bound values 1, 2, 3 and 4, invoking
        /// the result with 5 calls callback(1, 2, 3, 4, 5).
        /// </summary>
        public static Action<D1> Create<D1>(Action<F1, F2, F3, F4, D1> callback, F1 f1, F2 f2, F3 f3, F4 f4)
        {
            return delegate (D1 d1)
            {
                callback(f1, f2, f3, f4, d1);
            };
        }

        public static Action<D1, D2> Create<D1, D2>(Action<F1, F2, F3, F4, D1, D2> callback, F1 f1, F2 f2, F3 f3, F4 f4)
        {
            return delegate (D1 d1, D2 d2)
            {
                callback(f1, f2, f3, f4, d1, d2);
            };
        }

        public static Action<D1, D2, D3> Create<D1, D2, D3>(Action<F1, F2, F3, F4, D1, D2, D3> callback, F1 f1, F2 f2, F3 f3, F4 f4)
        {
            return delegate (D1 d1, D2 d2, D3 d3)
            {
                callback(f1, f2, f3, f4, d1, d2, d3);
            };
        }

        public static Action<D1, D2, D3, D4> Create<D1, D2, D3, D4>(Action<F1, F2, F3, F4, D1, D2, D3, D4> callback, F1 f1, F2 f2, F3 f3, F4 f4)
        {
            return delegate (D1 d1, D2 d2, D3 d3, D4 d4)
            {
                callback(f1, f2, f3, f4, d1, d2, d3, d4);
            };
        }




        /// <summary>
        /// Each invocation runs the callback again with the same bound values and returns its new
        /// result, since nothing is cached.
        /// </summary>
        public static Func<R> Create<R>(Func<F1, F2, F3, F4, R> callback, F1 f1, F2 f2, F3 f3, F4 f4)
        {
            return delegate
            {
                return callback(f1, f2, f3, f4);
            };
        }

        public static Func<D1, R> Create<D1, R>(Func<F1, F2, F3, F4, D1, R> callback, F1 f1, F2 f2, F3 f3, F4 f4)
        {
            return delegate (D1 d1)
            {
                return callback(f1, f2, f3, f4, d1);
            };
        }

        public static Func<D1, D2, R> Create<D1, D2, R>(Func<F1, F2, F3, F4, D1, D2, R> callback, F1 f1, F2 f2, F3 f3, F4 f4)
        {
            return delegate (D1 d1, D2 d2)
            {
                return callback(f1, f2, f3, f4, d1, d2);
            };
        }

        public static Func<D1, D2, D3, R> Create<D1, D2, D3, R>(Func<F1, F2, F3, F4, D1, D2, D3, R> callback, F1 f1, F2 f2, F3 f3, F4 f4)
        {
            return delegate (D1 d1, D2 d2, D3 d3)
            {
                return callback(f1, f2, f3, f4, d1, d2, d3);
            };
        }

        /// <summary>
        /// The largest overload passes eight arguments in all, the four bound values first and then
        /// the four supplied at call time.
        /// </summary>
        public static Func<D1, D2, D3, D4, R> Create<D1, D2, D3, D4, R>(Func<F1, F2, F3, F4, D1, D2, D3, D4, R> callback, F1 f1, F2 f2, F3 f3, F4 f4)
        {
            return delegate (D1 d1, D2 d2, D3 d3, D4 d4)
            {
                return callback(f1, f2, f3, f4, d1, d2, d3, d4);
            };
        }


    }
}
