/*
 * When an animator state is entered, waits delay seconds, plays sound on the animator's
 * AudioSource after MasterVolumeManager.main processes it, then spawns flashAnimPrefab at a hand
 * bone and destroys it two seconds later.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class TakePhotoState : StateMachineBehaviour
{
    public Animator flashAnimPrefab;
    public float delay = 1.0f;

    public bool isSelfie = true;
    public AudioClip sound;

    override public void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
    {
            YieldHelper.StartCoroutine(ActivateFlashInSeconds(animator, delay));
    }

    IEnumerator ActivateFlashInSeconds( Animator animator, float seconds )
    {
        yield return new WaitForSeconds(seconds);

        MasterVolumeManager.main.ProcessSFXAudioSource(animator.GetComponent<AudioSource>());
        animator.GetComponent<AudioSource>().PlayOneShot(sound);

        Transform bone = animator.GetBoneTransform( HumanBodyBones.RightHand );

        // Falls back to the left hand when the rig has no right-hand bone.
        if( bone == null )
        {
            bone = animator.GetBoneTransform( HumanBodyBones.LeftHand );
        }

        // With neither hand bone found, the sound still plays but no flash appears.
        if (bone != null)
        {
            Animator inst = Instantiate(flashAnimPrefab);
            inst.transform.position = bone.position;
            inst.transform.rotation = Quaternion.identity;

            Light light = inst.GetComponentInChildren<Light>();
            if( light != null )
            {
                // Selfies aim the light opposite the character's facing, otherwise along it.
                light.transform.rotation = Quaternion.LookRotation(isSelfie ? -animator.transform.forward : animator.transform.forward);
            }

            Destroy(inst.gameObject, 2.0f);
        }
    }
}
