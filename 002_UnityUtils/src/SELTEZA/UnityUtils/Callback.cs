using System;

namespace SELTEZA.UnityUtils
{
    /// <summary>
    /// Provides a set of utility methods for creating callback delegates with pre-bound arguments.
    /// <br></br>These methods allow you to create delegates with specified arguments already set (F1-F3).
    /// </summary>
    public static class Callback<F1>
    {
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1&gt;.Create()
        /// </summary>
        public static Action Create(Action<F1> callback, F1 f1) => () => callback(f1);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1&gt;.Create()
        /// </summary>
        public static Action<D1> Create<D1>(Action<F1, D1> callback, F1 f1) => (d1) => callback(f1, d1);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1&gt;.Create()
        /// </summary>
        public static Action<D1, D2> Create<D1, D2>(Action<F1, D1, D2> callback, F1 f1) => (d1, d2) => callback(f1, d1, d2);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1&gt;.Create()
        /// </summary>
        public static Action<D1, D2, D3> Create<D1, D2, D3>(Action<F1, D1, D2, D3> callback, F1 f1) => (d1, d2, d3) => callback(f1, d1, d2, d3);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1&gt;.Create()
        /// </summary>
        public static Action<D1, D2, D3, D4> Create<D1, D2, D3, D4>(Action<F1, D1, D2, D3, D4> callback, F1 f1) => (d1, d2, d3, d4) => callback(f1, d1, d2, d3, d4);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1&gt;.Create()
        /// </summary>
        public static Func<R> Create<R>(Func<F1, R> callback, F1 f1) => () => callback(f1);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1&gt;.Create()
        /// </summary>
        public static Func<D1, R> Create<D1, R>(Func<F1, D1, R> callback, F1 f1) => (d1) => callback(f1, d1);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1&gt;.Create()
        /// </summary>
        public static Func<D1, D2, R> Create<D1, D2, R>(Func<F1, D1, D2, R> callback, F1 f1) => (d1, d2) => callback(f1, d1, d2); 
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1&gt;.Create()
        /// </summary>
        public static Func<D1, D2, D3, R> Create<D1, D2, D3, R>(Func<F1, D1, D2, D3, R> callback, F1 f1) => (d1, d2, d3) => callback(f1, d1, d2, d3);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1&gt;.Create()
        /// </summary>
        public static Func<D1, D2, D3, D4, R> Create<D1, D2, D3, D4, R>(Func<F1, D1, D2, D3, D4, R> callback, F1 f1) => (d1, d2, d3, d4) => callback(f1, d1, d2, d3, d4);
    }

    /// <summary>
    /// Provides a set of utility methods for creating callback delegates with pre-bound arguments.
    /// <br></br>These methods allow you to create delegates with specified arguments already set (F1-F3).
    /// </summary>
    public static class Callback<F1, F2>
    {
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2&gt;.Create()
        /// </summary>
        public static Action Create(Action<F1, F2> callback, F1 f1, F2 f2) => () => callback(f1, f2);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2&gt;.Create()
        /// </summary>
        public static Action<D1> Create<D1>(Action<F1, F2, D1> callback, F1 f1, F2 f2) => (d1) => callback(f1, f2, d1);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2&gt;.Create()
        /// </summary>
        public static Action<D1, D2> Create<D1, D2>(Action<F1, F2, D1, D2> callback, F1 f1, F2 f2) => (d1, d2) => callback(f1, f2, d1, d2);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2&gt;.Create()
        /// </summary>
        public static Action<D1, D2, D3> Create<D1, D2, D3>(Action<F1, F2, D1, D2, D3> callback, F1 f1, F2 f2) => (d1, d2, d3) => callback(f1, f2, d1, d2, d3);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2&gt;.Create()
        /// </summary>
        public static Action<D1, D2, D3, D4> Create<D1, D2, D3, D4>(Action<F1, F2, D1, D2, D3, D4> callback, F1 f1, F2 f2) => (d1, d2, d3, d4) => callback(f1, f2, d1, d2, d3, d4);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2&gt;.Create()
        /// </summary>
        public static Func<R> Create<R>(Func<F1, F2, R> callback, F1 f1, F2 f2) => () => callback(f1, f2);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2&gt;.Create()
        /// </summary>
        public static Func<D1, R> Create<D1, R>(Func<F1, F2, D1, R> callback, F1 f1, F2 f2) => (d1) => callback(f1, f2, d1);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2&gt;.Create()
        /// </summary>
        public static Func<D1, D2, R> Create<D1, D2, R>(Func<F1, F2, D1, D2, R> callback, F1 f1, F2 f2) => (d1, d2) => callback(f1, f2, d1, d2);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2&gt;.Create()
        /// </summary>
        public static Func<D1, D2, D3, R> Create<D1, D2, D3, R>(Func<F1, F2, D1, D2, D3, R> callback, F1 f1, F2 f2) => (d1, d2, d3) => callback(f1, f2, d1, d2, d3);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2&gt;.Create()
        /// </summary>
        public static Func<D1, D2, D3, D4, R> Create<D1, D2, D3, D4, R>(Func<F1, F2, D1, D2, D3, D4, R> callback, F1 f1, F2 f2) => (d1, d2, d3, d4) => callback(f1, f2, d1, d2, d3, d4);
    }

    /// <summary>
    /// Provides a set of utility methods for creating callback delegates with pre-bound arguments.
    /// <br></br>These methods allow you to create delegates with specified arguments already set (F1-F3).
    /// </summary>
    public static class Callback<F1, F2, F3>
    {
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2, F3&gt;.Create()
        /// </summary>
        public static Action Create(Action<F1, F2, F3> callback, F1 f1, F2 f2, F3 f3) => () => callback(f1, f2, f3);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2, F3&gt;.Create()
        /// </summary>
        public static Action<D1> Create<D1>(Action<F1, F2, F3, D1> callback, F1 f1, F2 f2, F3 f3) => (d1) => callback(f1, f2, f3, d1);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2, F3&gt;.Create()
        /// </summary>
        public static Action<D1, D2> Create<D1, D2>(Action<F1, F2, F3, D1, D2> callback, F1 f1, F2 f2, F3 f3) => (d1, d2) => callback(f1, f2, f3, d1, d2);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2, F3&gt;.Create()
        /// </summary>
        public static Action<D1, D2, D3> Create<D1, D2, D3>(Action<F1, F2, F3, D1, D2, D3> callback, F1 f1, F2 f2, F3 f3) => (d1, d2, d3) => callback(f1, f2, f3, d1, d2, d3);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2, F3&gt;.Create()
        /// </summary>
        public static Action<D1, D2, D3, D4> Create<D1, D2, D3, D4>(Action<F1, F2, F3, D1, D2, D3, D4> callback, F1 f1, F2 f2, F3 f3) => (d1, d2, d3, d4) => callback(f1, f2, f3, d1, d2, d3, d4);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2, F3&gt;.Create()
        /// </summary>
        public static Func<R> Create<R>(Func<F1, F2, F3, R> callback, F1 f1, F2 f2, F3 f3) => () => callback(f1, f2, f3);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2, F3&gt;.Create()
        /// </summary>
        public static Func<D1, R> Create<D1, R>(Func<F1, F2, F3, D1, R> callback, F1 f1, F2 f2, F3 f3) => (d1) => callback(f1, f2, f3, d1);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2, F3&gt;.Create()
        /// </summary>
        public static Func<D1, D2, R> Create<D1, D2, R>(Func<F1, F2, F3, D1, D2, R> callback, F1 f1, F2 f2, F3 f3) => (d1, d2) => callback(f1, f2, f3, d1, d2);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2, F3&gt;.Create()
        /// </summary>
        public static Func<D1, D2, D3, R> Create<D1, D2, D3, R>(Func<F1, F2, F3, D1, D2, D3, R> callback, F1 f1, F2 f2, F3 f3) => (d1, d2, d3) => callback(f1, f2, f3, d1, d2, d3);
        /// <summary>
        /// Create a callback with callback arguments already specified: Callback&lt;F1, F2, F3&gt;.Create()
        /// </summary>
        public static Func<D1, D2, D3, D4, R> Create<D1, D2, D3, D4, R>(Func<F1, F2, F3, D1, D2, D3, D4, R> callback, F1 f1, F2 f2, F3 f3) => (d1, d2, d3, d4) => callback(f1, f2, f3, d1, d2, d3, d4);
    }
}
