using UnityEngine;

/// <summary>
/// A marker prefab that Map places on a location, such as a blockade; Map moves it by its
/// RectTransform and destroys it in ClearLocators.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class MapLocator : MonoBehaviour
{
}
