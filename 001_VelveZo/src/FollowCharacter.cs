using UnityEngine;

/// <summary>
/// Keeps this object on a character (or one of its bones) plus an offset. An empty characterID,
/// or a character not spawned, leaves the object where it is.
/// </summary>
public class FollowCharacter : MonoBehaviour
{
    [CharacterReference]
    public string characterID = "";
    public bool followBodyPart;
    public HumanBodyBones boneToFollow = HumanBodyBones.Head;
    public Vector3 offset = Vector3.zero;

    private void LateUpdate()
    {
        if (string.IsNullOrEmpty(characterID))
            return;

        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        Actor actor = entry != null ? entry.runtimeActor : null;
        if (actor == null)
            return;

        Transform followed = actor.transform;
        if (followBodyPart)
        {
            Animator animator = actor.GetComponent<Animator>();
            Transform bone = animator != null ? animator.GetBoneTransform(boneToFollow) : null;
            if (bone != null)
                followed = bone;
        }

        transform.position = followed.position + offset;
    }
}
