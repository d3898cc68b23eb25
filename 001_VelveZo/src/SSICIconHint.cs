using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no code of its own.
/// </summary>
public class SSICIconHint : MonoBehaviour {
}
