/*
 * Caches this object's RectTransforms in Awake and, on UpdateUI, forces an immediate layout
 * rebuild on each one that still exists.
 */
using UnityEngine;

public class ForceUIUpdate : MonoBehaviour
{
  private RectTransform[] _rectTransforms;

  private void Awake()
  {
    _rectTransforms = GetComponentsInChildren<RectTransform>();
  }

  public void UpdateUI()
  {
    foreach (var rectTransform in _rectTransforms)
    {
      if (rectTransform)
      {
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
      }
    }
  }
}
