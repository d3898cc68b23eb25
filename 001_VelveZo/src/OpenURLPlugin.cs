/*
 * Declares a plain class, OpenURLPlugin, that has no fields or methods.
 */
using UnityEngine;
using UnityEngine.Networking;

public class OpenURLPlugin
{
}
