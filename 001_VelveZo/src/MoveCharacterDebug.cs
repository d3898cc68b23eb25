/*
 * Declares a state behaviour with no members, so it adds no behaviour.
 */
using UnityEngine;

public class MoveCharacterDebug : StateMachineBehaviour
{
}
