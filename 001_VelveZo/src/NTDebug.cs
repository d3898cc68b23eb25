/*
 * Both Assert overloads have empty bodies, so calling them checks nothing.
 */
using System;
using UnityEngine;

public static class NTDebug
{
    public static void Assert(bool test, Exception e) {

    }

    public static void Assert(bool test, string message = "Assert failed.") {
    }
}
