using UnityEngine;

/// <summary>
/// Mirrors another animator's locomotion (the player's when no target is set), copying its
/// movement parameters each frame and, with followPosRot, its position and rotation.
/// </summary>
[RequireComponent(typeof(Animator))]
public class Copycat : MonoBehaviour
{
    public Animator target;
    public bool followPosRot;

    private static readonly string[] _copiedFloats = { "InputSpeed", "xDirection", "yDirection", "zDirection", "Incline", "FootIncline" };

    private Animator _animator;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    private void LateUpdate()
    {
        Animator source = target;
        if (source == null && PlayerCharacter.main != null)
            source = PlayerCharacter.main.GetComponent<Animator>();
        if (source == null || source == _animator)
            return;

        for (int i = 0; i < _copiedFloats.Length; i++)
            _animator.SetFloat(_copiedFloats[i], source.GetFloat(_copiedFloats[i]));

        if (followPosRot)
        {
            transform.position = source.transform.position;
            transform.rotation = source.transform.rotation;
        }
    }
}
