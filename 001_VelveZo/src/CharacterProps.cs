using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Named props a character can show, hide, clone and move between mount points (any named
/// transform under the character, such as a hand bone).
/// </summary>
public class CharacterProps : MonoBehaviour
{
    [System.Serializable]
    public class Prop
    {
        public string name = "";
        public GameObject prop;
    }

    public List<Prop> props = new List<Prop>();
    public Renderer characterRenderer;

    /// <summary>
    /// The z scale the renderer keeps while flattened.
    /// </summary>
    public float flatScale = 0.05f;

    /// <summary>
    /// Requests for depth: the character is drawn flat while this is 0 or less.
    /// </summary>
    private int _count = 1;
    private float _depthScale = 1f;

    private void Awake()
    {
        if (characterRenderer != null)
            _depthScale = characterRenderer.transform.localScale.z;
    }

    public bool HasProp(string prop)
    {
        return GetProp(prop) != null;
    }

    public GameObject GetProp(string prop)
    {
        for (int i = 0; i < props.Count; i++)
        {
            if (props[i].name == prop)
                return props[i].prop;
        }
        return null;
    }

    public void EnableProp(string prop)
    {
        GameObject obj = GetProp(prop);
        if (obj != null)
            obj.SetActive(true);
    }

    public void DisableProp(string prop)
    {
        GameObject obj = GetProp(prop);
        if (obj != null)
            obj.SetActive(false);
    }

    /// <summary>
    /// Leaves an unparented copy of the prop where it is now, e.g. an item set down.
    /// </summary>
    public GameObject CloneProp(string prop)
    {
        GameObject obj = GetProp(prop);
        if (obj == null)
            return null;

        GameObject clone = Instantiate(obj, obj.transform.position, obj.transform.rotation);
        clone.SetActive(true);
        return clone;
    }

    /// <summary>
    /// Parents the prop to the named transform under the character, keeping its local pose. An
    /// empty or unknown mount leaves the prop where it is.
    /// </summary>
    public void SetPropToMount(string prop, string mount)
    {
        GameObject obj = GetProp(prop);
        if (obj == null || string.IsNullOrEmpty(mount))
            return;

        Transform mountPoint = FindMount(mount);
        if (mountPoint == null)
        {
            Debug.LogWarning("Mount '" + mount + "' not found on '" + gameObject.name + "'");
            return;
        }

        Vector3 localPos = obj.transform.localPosition;
        Quaternion localRot = obj.transform.localRotation;
        obj.transform.SetParent(mountPoint, false);
        obj.transform.localPosition = localPos;
        obj.transform.localRotation = localRot;
    }

    public void DecreaseCount()
    {
        _count--;
        UpdateDepth();
    }

    public void IncreaseCount()
    {
        _count++;
        UpdateDepth();
    }

    private void UpdateDepth()
    {
        if (characterRenderer == null)
            return;

        Vector3 scale = characterRenderer.transform.localScale;
        scale.z = _count > 0 ? _depthScale : _depthScale * flatScale;
        characterRenderer.transform.localScale = scale;
    }

    private Transform FindMount(string mount)
    {
        foreach (Transform t in GetComponentsInChildren<Transform>())
        {
            if (t != transform && t.name == mount)
                return t;
        }
        return null;
    }
}
