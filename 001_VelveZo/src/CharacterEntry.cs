/*
 * Pairs a character entry with an actor prefab; runtimeActor is the live actor registered under
 * the prefab's actorName, or null.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterEntry : DatabaseEntry
{
    public Actor actorPrefab;

    public Actor runtimeActor { get { return actorPrefab != null ? Actor.GetActorWithName(actorPrefab.actorName) : null; } }
}
