// Stand-in for Unity's UnityEngine.Assertions: failed assertions throw an AssertionException.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    public static class Assert
    {
        static void Fail(string message, string userMessage) => throw new AssertionException(message, userMessage);

        public static void IsNull(object value, string message = null)
        {
            if (!(value is Object o ? o == null : value == null)) Fail("Value was not Null", message);
        }
        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!EqualityComparer<T>.Default.Equals(actual, expected)) Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
        }
    }
}
