using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using VelveZo.CameraChain;
using VelveZo.Navigation2D;
using UnityStandardAssets.ImageEffects;
using UnityEngine.Audio;
using UnityEngine.Scripting;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using InControl;
using UnityEngine.SocialPlatforms;
using Oxenfree;

#region Delegate Commands

[Preserve]
public static class StaticScriptCommands
{
    static NotesScreen _notesScreen = null;

    static Animator GetAnimatorFromCharacterID(string characterID)
    {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if (entry == null) { return null; }
        Actor actor = entry.runtimeActor;
        if (actor == null) {  return null; }
        return actor.GetComponent<Animator>();
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParameterClassType("layer", "AnimatorLayerParameter")]
    [ParameterClassType("animState", "AnimatorStateParameter")]
    [ParamDisplayName("characterID", "Character")]
    [NodeWidth(240)]
    [CommandCategory("Animation")]
    public static IEnumerator AnimateCharacter(string characterID, string layer, string animState, float fadeTime = 0.5f, float waitTime = 0)
    {
        Animator animator = GetAnimatorFromCharacterID(characterID);
        if (animator == null) { yield break; }
        int layerIndex = animator.GetLayerIndex(layer);
        if (layerIndex < 0) { layerIndex = 0; }
        animator.CrossFade(animState, fadeTime, layerIndex);

        if (waitTime > 0)
        {
            yield return new WaitForSeconds(waitTime);
        }
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParameterClassType("trigger", "AnimatorTriggerParameter")]
    [ParamDisplayName("characterID", "Character")]
    [NodeWidth(240)]
    [CommandCategory("Animation")]
    public static void TriggerCharacter(string characterID, string trigger, int animIndex = 0)
    {
        Animator animator = GetAnimatorFromCharacterID(characterID);
        if (animator == null) { return; }
        animator.SetInteger("AnimIndex", animIndex);
        animator.SetTrigger(trigger);
        // So, since the routines don't wait until the next frame to update, I am being pessimistic with my time interval here to make sure there's no accidental animation glitching.
        YieldHelper.StartCoroutine(DisableTriggerInTime(animator, trigger, 5f));
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParameterClassType("trigger", "AnimatorTriggerParameter")]
    [ParamDisplayName("characterID", "Character")]
    [NodeWidth(240)]
    [CommandCategory("Animation")]
    public static void CancelTrigger(string characterID, string trigger)
    {
        Animator animator = GetAnimatorFromCharacterID(characterID);
        if (animator == null) { return; }
        animator.ResetTrigger(trigger);
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [NodeWidth(240)]
    [CommandCategory("Animation")]
    public static void SetAnimatorBool(string characterID, string boolName, bool on)
    {
        Animator animator = GetAnimatorFromCharacterID(characterID);
        if (animator == null) { return; }
        animator.SetBool(boolName, on);
    }

    static IEnumerator DisableTriggerInTime(Animator animator, string trigger, float time)
    {
        yield return new WaitForSeconds(time);
        if (animator != null) { animator.ResetTrigger(trigger); }
    }

    [Depricated]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Animation")]
    public static void AnimateCharacterMatched(string characterID, int transitionIndex, Transform target)
    {
        Animator animator = GetAnimatorFromCharacterID(characterID);
        if (animator == null) { return; }
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Animation")]
    public static IEnumerator MatchAnimation(string characterID, Transform target, AvatarTarget bodyPart = AvatarTarget.Root, float start = 0.25f, float end = 0.75f, float posMask = 1, float rotMask = 0)
    {
        Animator animator = GetAnimatorFromCharacterID(characterID);
        if (animator == null) { yield break; }

        yield return null;
        while (animator.IsInTransition(0)) { yield return null; }

        animator.MatchTarget(
            target.position,
            target.rotation,
            bodyPart,
            new MatchTargetWeightMask(new Vector3(posMask, posMask, posMask), rotMask),
            start,
            end
            );
    }

    [ParameterClassType("animation", "AnimatorStateParameter")]
    [ParameterClassType("layer", "AnimatorLayerParameter")]
    [CommandCategory("Animation")]
    public static void CrossFadeToAnimation(Animator animator, string layer, string animation, float fadeTime = 0.2f)
    {
        if (animator == null) { return; }

        int layerIndex = animator.GetLayerIndex(layer);
        if (layerIndex < 0) { layerIndex = 0; }

        animator.CrossFade(animation, fadeTime, layerIndex);
    }

    [CommandCategory("Animation")]
    public static void SetTrigger(Animator animator, string trigger, int animIndex = 0)
    {
        if (animator == null) { return; }
        animator.SetInteger("AnimIndex", animIndex);
        animator.SetTrigger(trigger);
    }

    // Placeholder method for old scripts to reconnect with.
    [Depricated]
    [CommandCategory("Animation")]
    public static void SetAnimIndex(string actorName, int index)
    {
        Animator animator = GetAnimatorFromCharacterID(actorName);
        if (animator == null) { return; }

        animator.SetInteger("AnimIndex", index);
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Animation")]
    public static void SetMatchLocation(string characterID, Transform target)
    {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        entry.runtimeActor.SetMatchPosition(target);
    }

    [Depricated]
    [CommandCategory("Animation")]
    public static void AnimateActor(string actorName, int layer, string animState, float fadeTime = 0.2f)
    {
        CrossFadeAnimationOnLayer(CharacterDatabase.main.GetEntry(actorName).runtimeActor, animState, layer, fadeTime);
    }

    [Depricated]
    [CommandCategory("Animation")]
    public static void TriggerActor(string actorName, string triggerName)
    {
        YieldHelper.StartCoroutine(TriggerAnimation(Actor.GetActorWithName(actorName), triggerName));
    }

    [Depricated]
    [CommandCategory("Animation")]
    public static void CrossFadeAnimation(Actor animating, string animation, float fadeTime = 0.2f)
    {
        if (animating.GetComponent<Animator>() != null)
        {
            animating.GetComponent<Animator>().CrossFade(animation, fadeTime, 1);
        }
    }

    [Depricated]
    [CommandCategory("Animation")]
    [NodeWidth(300)]
    public static void CrossFadeAnimationOnLayer(Actor animating, string animation, int layer, float fadeTime = 0.2f)
    {
        if (animating.GetComponent<Animator>() != null)
        {
            animating.GetComponent<Animator>().CrossFade(animation, fadeTime, layer);
        }
    }

    [Depricated]
    [CommandCategory("Animation")]
    public static void TriggerSpecificAnimation(Actor animating, string trigger)
    {
        if (animating.GetComponent<Animator>() != null)
        {
            animating.GetComponent<Animator>().SetTrigger(trigger);
        }
    }

    [Depricated]
    [CommandCategory("Animation")]
    public static IEnumerator TriggerAnimation(Actor animating, string trigger)
    {
        if (animating.GetComponent<Animator>() != null) {
            animating.GetComponent<Animator>().SetTrigger(trigger);

            yield return null;
            yield return null;
        }
        
    }

    [CommandCategory("Audio")]
    public static void PlaySource(AudioSource source, float startTime = 0, bool loop = true)
    {
        if (source == null) { return; }
        source.loop = loop;
        source.Play();
        if (startTime > 0) { source.time = startTime; }
    }

    [CommandCategory("Audio")]
    public static void PlayClipOnSource(AudioSource source, AudioClip clip, float startTime = 0, bool loop = true)
    {
        if (source == null) { return; }
        source.loop = loop;
        source.clip = clip;
        source.Play();
        if (startTime > 0) { source.time = startTime; }
    }

    [CommandCategory("Audio")]
    public static IEnumerator PlaySoundOnce(AudioClip clip, AudioMixerGroup mixerGroup, float volume = 1)
    {
        GameObject go = new GameObject("Sound");
        AudioSource source = MasterVolumeManager.main.AttachAudioSource(go, mixerGroup);
        source.spatialBlend = 0;
        source.volume = volume;
        source.PlayOneShot(clip);
        if (clip != null)
        {
            yield return new WaitForSeconds(clip.length + 0.5f); // Wait to destroy so that sound doesn't cut off prematurely
        }
        GameObject.Destroy(go);
        yield return null;
    }

    [CommandCategory("Audio")]
    public static void StopSource(AudioSource source)
    {
        if (source != null) { source.Stop(); }
    }

    [CommandCategory("Audio")]
    public static void FadeSource(AudioSource source, float volume = -1, float time = 1)
    {
        if (source == null) { return; }
        if (volume < 0) { volume = source.volume; }
        if (!source.isPlaying)
        {
            source.volume = 0.0001f;
            source.Play();
        }
        source.Fade(volume, time);
    }

    [CommandCategory("Audio")]
    public static void FadePitch(AudioSource source, float pitch = -1, float time = 1)
    {
        if (source == null) { return; }
        source.FadePitch(pitch, time);
    }

    [CommandCategory("Audio")]
    public static void SetSourceVolume(AudioSource source, float volume = 1)
    {
        if (source == null) { return; }
        source.volume = volume;
    }

    [CommandCategory("Audio")]
    public static void FadeLevels(AudioMixerSnapshot snapshot, float fadeTime)
    {
        if (snapshot != null) { snapshot.TransitionTo(fadeTime); }
    }

    [CommandCategory("Camera")]
    public static void CutToCam(CameraRig cam, bool hardCut, Transform cutPos, float cutOrtho)
    {
        if (cam == null) { return; }

        if (hardCut)
        {
            if (cutPos != null)
            {
                Vector3 startOrigin = cutPos.position;
                if (cutOrtho > 0)
                {
                    startOrigin.z = cutOrtho;
                }
                else
                {
                    startOrigin.z = cam.orthSize;
                }
                cam.CutToAt(startOrigin);
            }
            else
            {
                cam.TransitionTo();
                cam.UpdatePositionImmediate();
            }
        }
        else
        {
            cam.TransitionTo();
        }
    }

    [CommandCategory("Camera")]
    [Depricated]
    public static void CutToCamFromPos(CameraRig cam, Transform startPos, float ortho)
    {
        if (cam == null) { return; }
        Vector3 startOrigin = startPos.position;
        startOrigin.z = ortho;
        cam.CutToAt(startOrigin);
    }

    [CommandCategory("Camera")]
    public static void LockCamera(bool doLock)
    {
        CameraRig.LockCamera(doLock);
    }

    [CommandCategory("Camera")]
    public static void LetterboxMode(bool on, CameraRig cam)
    {
        if (on)
        {
            if (cam != null) { CutToCam(cam, false, null, 0); }
            LockCamera(true);
            EngageLetterbox(true);
        }
        else
        {
            LockCamera(false);
            if (cam != null) { CutToCam(cam, false, null, 0); }
            EngageLetterbox(false);
        }
    }

    [Depricated]
    [CommandCategory("Camera")]
    public static void CutTo(CameraMovementChain cam)
    {
        if (cam == null) { return; }
        cam.CutTo();
    }

    [Depricated]
    [CommandCategory("Camera")]
    public static void CutToStartingAt(CameraMovementChain cam, Transform startPos, float ortho)
    {
        if (cam == null) { return; }
        Vector3 startOrigin = startPos.position;
        startOrigin.z = ortho;
        cam.CutToAt(startOrigin);
    }

    [Depricated]
    [CommandCategory("Camera")]
    public static void TransitionTo(CameraMovementChain cam)
    {
        if (cam == null) { return; }
        cam.TransitionTo();
    }

    [Depricated]
    [CommandCategory("Character")]
    public static void SetNPCDestination(NonPlayerCharacter character, Transform locator)
    {
        character.SetDestination(locator.position);
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    [NodeWidth(180)]
    [HideNextLastPorts]
    public static Actor GetCharacter(string characterID)
    {
        return CharacterDatabase.main.GetEntry(characterID).runtimeActor;
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    [NodeWidth(200)]
    [HideNextLastPorts]
    public static Transform GetCharacterBodyPart(string characterID, HumanBodyBones bodyPart = HumanBodyBones.Head)
    {
        return CharacterDatabase.main.GetEntry(characterID).runtimeActor.GetComponent<Animator>().GetBoneTransform(bodyPart);
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    public static void SetCharacterMaterial(string characterID, Material material)
    {
        CharacterDatabase.main.GetEntry(characterID).runtimeActor.GetComponent<CharacterProps>().characterRenderer.material = material;
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    public static void SetCharacterLayer(string characterID, string layer)
    {
        CharacterDatabase.main.GetEntry(characterID).runtimeActor.GetComponent<CharacterProps>().characterRenderer.sortingLayerName = layer;
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [NodeWidth(200)]
    [CommandCategory("Character")]
    public static void SpawnCharacter(string characterID, Transform locator)
    {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if (entry != null && locator != null)
        {
            if (entry.runtimeActor == null)
            {
                MapInitializer.SetCharacterLocation(characterID, SceneManager.GetActiveScene().name);
                GameObject.Instantiate(entry.actorPrefab, locator.position, locator.rotation);
            }
            else
            {
                TeleportCharacter((NonPlayerCharacter)entry.runtimeActor, locator, true);
            }
        }
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [NodeWidth(200)]
    [CommandCategory("Character")]
    public static void DespawnCharacter(string characterID)
    {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if (entry != null)
        {
            if (entry.runtimeActor != null)
            {
                GameObject.Destroy(entry.runtimeActor.gameObject);
            }
        }
    }

    [Depricated]
    [CommandCategory("Character")]
    public static IEnumerator SetNPCDestinationAndWait(NonPlayerCharacter character, Transform locator, bool includeDirection = true)
    {
        character.SetDestination(locator.position);
        yield return null;
        while (character.isMoving) { yield return null; }
        if (includeDirection)
        {
            yield return null;
            FaceDirection(character, locator);
            yield return new WaitForSeconds(0.25f);
        }
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [ParamDisplayName("includeDirection", "Direction")]
    [CommandCategory("Character")]
    [NodeWidth(200)]
    public static IEnumerator MoveCharacterTo(string characterID, Transform locator, bool includeDirection = true, bool wait = true, bool exact = false)
    {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if (entry == null || entry.runtimeActor == null)
        {
            Debug.LogWarning("MoveCharacterTo: Could not find character with ID: " + characterID);
            yield break;
        }

        NonPlayerCharacter character = (NonPlayerCharacter)entry.runtimeActor;
        if (character == null)
        {
            Debug.LogWarning("Character '" + entry.name + "' is not spawned!");
            yield break;
        }
        if (locator == null) { yield break; }

        character.SetDestination(locator.position);
        Vector3 dest = character.GetDestination();

        yield return null;
        Coroutine waitAndTurn = YieldHelper.StartCoroutine(WaitAndTurn(character, locator, includeDirection));
        if (wait)
        {
            yield return waitAndTurn;
            if (exact && character.GetDestination() == dest)
            {
                yield return YieldHelper.StartCoroutine(MoveCharacterExactly(characterID, locator, includeDirection)); 
            }
        }
    }

    static IEnumerator WaitAndTurn(NonPlayerCharacter character, Transform locator, bool includeDirection)
    {
        while (character.isMoving) { yield return null; }
        if (includeDirection)
        {
            yield return null;
            FaceDirection(character, locator);
            yield return new WaitForSeconds(0.25f);
        }
    }


    [CommandCategory("Character")]
    public static void TeleportCharacter(NonPlayerCharacter character, Transform locator, bool includeDirection = true)
    {
        if (character == null)
        {
            Debug.LogWarning("Character is null in teleport character!");
            return;
        }
        if (locator == null)
        {
            Debug.LogWarning("Locator is null in teleport character!");
            return;
        }

        character.SetDestination(locator.position);
        character.agentRef.Place(locator.position);
        if (includeDirection)
        {
            FaceDirection(character, locator);
        }
    }

    [CommandCategory("Character")]
    public static IEnumerator TeleportCharacterAnimationReset(NonPlayerCharacter character, Transform locator, bool includeDirection = true)
    {
        if (character == null)
        {
            Debug.LogWarning("Character is null in teleport character!");
            yield break;
        }
        if (locator == null)
        {
            Debug.LogWarning("Locator is null in teleport character!");
            yield break;
        }

        Animator characterAnimator = character.GetComponent<Animator>();

        if (characterAnimator != null)
        {
            characterAnimator.SetFloat("xDirection", 0);
            characterAnimator.SetFloat("yDirection", 0);
            characterAnimator.SetFloat("zDirection", 0);
            characterAnimator.SetBool("Climb", false);
            characterAnimator.applyRootMotion = false;
        }

        character.SetDestination(locator.position);
        character.agentRef.Place(locator.position);

        yield return new WaitForEndOfFrame(); // sometimes we need to wait for the animations to play catch-up 

        if (characterAnimator != null)
        {
            characterAnimator.Play("Move", 0);
        }

        yield return new WaitForSeconds(0.1f);

        character.SetDestination(locator.position);
        character.agentRef.Place(locator.position);
        
        if (characterAnimator != null)
        {
            characterAnimator.applyRootMotion = true; 
        }

        if (includeDirection)
        {
            FaceDirection(character, locator);
        }
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    [Depricated]
    public static IEnumerator MoveCharacterExactly(string characterID, Transform locator, bool includeDirection = true)
    {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if (entry == null)
        {
            Debug.LogWarning("MoveCharacterExactly: Could not find character with ID: " + characterID);
            yield break;
        }
        NonPlayerCharacter character = (NonPlayerCharacter)entry.runtimeActor;
        if (character.GetComponent<Animator>() != null)
        {
            character.GetComponent<Animator>().SetFloat("xDirection", 0);
            character.GetComponent<Animator>().SetFloat("yDirection", 0);
            character.GetComponent<Animator>().SetFloat("zDirection", 0);
        }

        Vector3 start = character.agentRef.currentPos;
        float t = 0;
        if (includeDirection)
        {
            FaceDirection(character, locator);
        }

        while (t < 1)
        {
            t = Mathf.MoveTowards(t, 1, Time.deltaTime * 4f);
            Vector3 pos = Vector3.Lerp(start, locator.position, t);
            character.SetDestination(pos);
            character.agentRef.Place(pos);
            yield return null;
        }

        if (includeDirection)
        {
            FaceDirection(character, locator);
            yield return new WaitForSeconds(0.1f);
        }
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    public static void NPCFollow(string characterID, Component followObj, bool useWaypoints = true, float targetDist = 3)
    {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if (entry == null)
        {
            Debug.LogWarning("NPCFollow: Could not find character with ID: " + characterID);
            return;
        }
        NonPlayerCharacter character = (NonPlayerCharacter)entry.runtimeActor;

        if (character == null)
        {
            Debug.LogWarning("NPCFollow: Could not find runtime actor: " + entry.name);
            return;
        }

        character.SetFollow(followObj.transform, targetDist - 1f, targetDist + 1f);
        character.SetUseWaypoints(useWaypoints);
    }

    [Depricated]
    [CommandCategory("Character")]
    public static void SetNPCFollow(NonPlayerCharacter character, Component followObj, bool useWaypoints = true)
    {
        character.SetFollow(followObj.transform, 2f, 4f);
        character.SetUseWaypoints(useWaypoints);
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    public static void ParentCharacterTo(string characterID, Transform obj)
    {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if (entry == null)
        {
            Debug.LogWarning("ParentCharacterTo: Could not find character with ID: " + characterID);
            return;
        }
        Actor actor = entry.runtimeActor;
        actor.enabled = false;
        actor.agentRef.enabled = false;

        actor.transform.parent = obj;
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    public static void UnparentCharacter(string characterID)
    {
        Actor actor = CharacterDatabase.main.GetEntry(characterID).runtimeActor;
        actor.enabled = true;
        actor.agentRef.enabled = true;

        actor.transform.parent = null;
        actor.agentRef.Place(actor.transform.position);
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    public static void SetNPCWalkAhead(string characterID, Component followObj, Transform destination, float aheadDist = 8, bool waypoints = true)
    {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if (entry == null)
        {
            Debug.LogWarning("SetNPCWalkAhead: Could not find character with ID: " + characterID);
            return;
        }
        NonPlayerCharacter character = (NonPlayerCharacter)entry.runtimeActor;

        character.SetWalkAhead(followObj.transform, destination.position, 2f, 4f, aheadDist);
        character.SetUseWaypoints(waypoints);
    }

    [NodeWidth(180)]
    [CommandCategory("Character")]
    public static void StopNPCFollow(NonPlayerCharacter character)
    {
        character.StopFollow();
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    [NodeWidth(200)]
    public static void SetCharacterDirection(string characterID, Transform locator, CharacterAlignment alignment = CharacterAlignment.FaceTowards)
    {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if (entry == null)
        {
            Debug.LogWarning("SetCharacterDirection: Could not find character with ID: " + characterID);
            return;
        }
        Actor actor = entry.runtimeActor;
        switch (alignment)
        {
            case CharacterAlignment.FaceTowards:
                actor.FaceDirection(locator.position - actor.transform.position);
                break;
            case CharacterAlignment.AlignWith:
                actor.FaceDirection(locator.forward);
                break;
        }
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParameterClassType("prop", "CharacterPropParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    [NodeWidth(200)]
    public static void EnableProp(string characterID, string prop, bool on = true)
    {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if (entry == null)
        {
            Debug.LogWarning("EnableProp: Could not find character with ID: " + characterID);
            return;
        }
        CharacterProps props = entry.runtimeActor.GetComponent<CharacterProps>();
        if (on)
        {
            props.EnableProp(prop);
        }
        else
        {
            props.DisableProp(prop);
        }
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParameterClassType("prop", "CharacterPropParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    [NodeWidth(200)]
    public static void CloneProp(string characterID, string prop)
    {
        CharacterDatabase.main.GetEntry(characterID).runtimeActor.GetComponent<CharacterProps>().CloneProp(prop);
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParameterClassType("prop", "CharacterPropParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    [NodeWidth(200)]
    public static GameObject GetProp(string characterID, string prop)
    {
        return CharacterDatabase.main.GetEntry(characterID).runtimeActor.GetComponent<CharacterProps>().GetProp(prop);
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParameterClassType("prop", "CharacterPropParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    [NodeWidth(200)]
    public static Triggerable GetPropTriggerable(string characterID, string prop)
    {
        return CharacterDatabase.main.GetEntry(characterID).runtimeActor.GetComponent<CharacterProps>().GetProp(prop).GetComponent<Triggerable>();
    }

    [Depricated]
    [CommandCategory("Character")]
    [NodeWidth(200)]
    public static void FaceDirection(Actor character, Transform directionLocator)
    {
        character.FaceDirection(directionLocator.forward);
    }

    [Depricated]
    [CommandCategory("Character")]
    [NodeWidth(200)]
    public static void FaceTowards(Actor character, Transform location)
    {
        character.FaceDirection(location.position - character.transform.position);
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    [NodeWidth(200)]
    public static void LookAt(string characterID, Transform locator)
    {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if (entry == null)
        {
            Debug.LogWarning("LookAt: Could not find character with ID: " + characterID);
            return;
        }
        entry.runtimeActor.LookAt(locator);
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    [NodeWidth(200)]
    public static void LookAway(string characterID)
    {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if (entry == null)
        {
            Debug.LogWarning("LookAway: Could not find character with ID: " + characterID);
            return;
        }
        entry.runtimeActor.LookAway();
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParameterClassType("characterLookID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [ParamDisplayName("characterLookID", "Target Char")]
    [CommandCategory("Character")]
    [NodeWidth(200)]
    public static void LookAtCharacter(string characterID, string characterLookID, HumanBodyBones bodyPart = HumanBodyBones.Head)
    {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if (entry == null)
        {
            Debug.LogWarning("LookAtCharacter: Could not find character with ID: " + characterID);
            return;
        }
        entry.runtimeActor.LookAt(GetCharacterBodyPart(characterLookID, bodyPart));
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [ParamDisplayName("locked", "Auto Off")]
    [CommandCategory("Character")]
    [NodeWidth(200)]
    public static void LockAutoLook(string characterID, bool locked)
    {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if (entry == null)
        {
            Debug.LogError("LockAutoLook: Could not find character with ID: " + characterID);
            return;
        }
        Actor actor = entry.runtimeActor;
        actor.lookAtCurrentSpeaker = !locked;
        actor.LookAway();
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    [NodeWidth(200)]
    public static void AllowLookUp(string characterID, bool allow = true)
    {
        CharacterDatabase.main.GetEntry(characterID).runtimeActor.allowLookAnyDir = allow;
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    [NodeWidth(180)]
    public static void SetCharMaxSpeed(string characterID, float speed)
    {
        CharacterDatabase.main.GetEntry(characterID).runtimeActor.SetMaxSpeed(speed);
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    [CommandCategory("Character")]
    [NodeWidth(180)]
    public static IEnumerator WaitForDestination(string characterID)
    {
        Actor actor = CharacterDatabase.main.GetEntry(characterID).runtimeActor;
        while (((NonPlayerCharacter)actor).isMoving)
        {
            yield return null;
        }
    }

    [CommandCategory("Debug")]
    public static string IntToString(int val)
    {
        return val.ToString();
    }

    [CommandCategory("Debug")]
    public static string FloatToString(float val)
    {
        return val.ToString();
    }

    [CommandCategory("Debug")]
    public static string BoolToString(bool val)
    {
        return val.ToString();
    }

    [CommandCategory("Debug")]
    public static void DebugLog(string Message)
    {
        Debug.Log(Message);
    }

    [CommandCategory("Debug")]
    public static void DebugWarning(string Message)
    {
        Debug.LogWarning(Message);
    }

    [CommandCategory("Debug")]
    public static void DebugError(string Message)
    {
        Debug.LogError(Message);
    }

    [ParameterClassType("packageName", "PackageSelectionParameter")]
    [CommandCategory("Dialogue")]
    [NodeWidth(300)]
    public static IEnumerator LoadDlgPack(string packageName, bool async = true)
    {
        yield return Dialog.LoadPackage(packageName, async);
    }

    [ParameterClassType("packageName", "PackageSelectionParameter")]
    [CommandCategory("Dialogue")]
    [NodeWidth(300)]
    public static IEnumerator UnloadDlgPack(string packageName, bool async = true)
    {
        yield return Dialog.UnloadPackage(packageName, async);
    }

    [Depricated]
    [CommandCategory("Dialogue")]
    public static IEnumerator PlayLine(Speaker speaker, string packageName, string lineID, float duration)
    {
        DialogLine word = Dialog.GetLine(packageName, lineID);
        speaker.PlayDialog(word, duration);
        while (speaker.isPlaying) { yield return null; }
        yield return new WaitForSeconds(0.25f);
    }

    [ParameterClassType("package", "PackageSelectionParameter")]
    [ParameterClassType("lineKeys", "DialogLinesListParameter")]
    [VariableChoiceNode("lineKeys", 74, 78)]
    [HideParamPort("package")]
    [HideParamPort("lineKeys")]
    [NodePainterType("PlayLinesCommandPainter")]
    [CommandCategory("Dialogue")]
    [NodeWidth(300)]
    public static IEnumerator PlayLines(string package, List<string> lineKeys, ScriptThreadMetaData data)
    {
        int startAt = data.GetMetaData<int>("lineAt");
        for (int i = startAt; i < lineKeys.Count; i++)
        {
            data.SetMetaData<int>("lineAt", i);
            data.TriggerParallelThread(i);
            
            // Wait for a possible thought bubble to be hidden:
            yield return null;
            if ( ThoughtBubble.wasSpawnedRecently )
            {
                yield return new WaitForSeconds(0.5f);
            }

            string lineKey = lineKeys[i];
            DialogLine line = Dialog.GetLine(package, lineKey);
            if (line == null)
            {
                Debug.LogWarning("Dialog Line '" + lineKey + "' of package '" + package + "' could not be found. From script " + data.threadRef.scriptRef.gameObject.name);
                continue;
            }
            if (!line.isLoaded)
            {
                Debug.LogWarning("WARNING: Dialog Line '" + lineKey + "' of package '" + package + "' was loaded on the spot! consider pre-loading.");
                line.Load(SystemLanguage.English, false, true); // Emergency procedure. Ideally, we should have done this loading at the beginning.
            }

            Speaker speaker = SpeakerFinder.main.FindSpeaker(line.character);
            data.onHardCancelled += speaker.StopDialog;
            speaker.PlayDialog(line, line.audioClip != null ? line.audioClip.length : 0);
            while (speaker.isPlaying)
            {
                yield return null;
            }
            data.onHardCancelled -= speaker.StopDialog;

            yield return new WaitForSeconds(0.1f); // Pause dialog
            yield return new WaitForSeconds(0.1f);
            if (data.isCancelled) { break; }
        }
    }

    [MultipleChoiceNode("Left", "Right", "Top", "Else", "Any")]
    [HideDefaultNextNode]
    [ParamDisplayName("interruptIdle", "Idle Intr")]
    [CommandCategory("Dialogue")]
    public static IEnumerator InitiateChoice(string left, string right, string top, float timeLimit = -1, Script idleScript = null, bool interruptIdle = false, ScriptThreadMetaData data = null)
    {
        PlayerCharacter player = PlayerCharacter.main;

        SystemLanguage currentLanguage = Dialog.textLanguage;
        SystemLanguage defaultLanguage = SystemLanguage.English;

        LocalizationEntry leftEntry = string.IsNullOrEmpty(left.Trim()) ? null : LocalizationReference.GetMain("Choices").GetEntry(left);
        LocalizationEntry rightEntry = string.IsNullOrEmpty(right.Trim()) ? null : LocalizationReference.GetMain("Choices").GetEntry(right);
        LocalizationEntry topEntry = string.IsNullOrEmpty(top.Trim()) ? null : LocalizationReference.GetMain("Choices").GetEntry(top);

        string overrideLeft = leftEntry == null || !leftEntry.HasLanguage(currentLanguage) ? (leftEntry == null ? left : leftEntry[defaultLanguage]) : leftEntry[currentLanguage];
        string overrideRight = rightEntry == null || !rightEntry.HasLanguage(currentLanguage) ? (rightEntry == null ? right : rightEntry[defaultLanguage]) : rightEntry[currentLanguage];
        string overrideTop = topEntry == null || !topEntry.HasLanguage(currentLanguage) ? (topEntry == null ? top : topEntry[defaultLanguage]) : topEntry[currentLanguage];

        TalkSelection selection = player.InitiateChoice(overrideLeft, overrideRight, overrideTop, timeLimit);
        data.onHardCancelled += selection.Cancel;
        if (idleScript != null)
        { 
            idleScript.Run();
        }
        while (selection.selected == SelectedChoice.None && !data.isCancelled)
        { 
            yield return null;
        }

        if (selection.selected == SelectedChoice.Left) { data.SetMetaData<string>("choicePath", "Left"); }
        if (selection.selected == SelectedChoice.Right) { data.SetMetaData<string>("choicePath", "Right"); }
        if (selection.selected == SelectedChoice.Top) { data.SetMetaData<string>("choicePath", "Top"); }
        if (selection.selected == SelectedChoice.Else) { data.SetMetaData<string>("choicePath", "Else"); }

        // No more idle stuff
        if (idleScript != null)
        {
            if (!interruptIdle || selection.selected == SelectedChoice.Else) 
            { 
                idleScript.Stop(true);
                while (idleScript.isBusy && !data.isCancelled)
                {
                    yield return null;
                }
            }
            else // If interruptIdle, then we delay it a little so other things can respond and hide themselves a smidge before the script gets interrupted.
            {
                idleScript.StartCoroutine(StopScriptInTime(idleScript, 0.25f));
            }
        }

        selection.End();
        data.onHardCancelled -= selection.Cancel; // We don't want to fire this later, because there will be a problem.
        if (!data.isCancelled)
        {
            data.TriggerParallelThread("Any");
        }
    }

    static IEnumerator StopScriptInTime(Script script, float time)
    {
        if (script == null) { yield break; }
        yield return new WaitForSeconds(time);
        script.Stop(false);
    }


    [CommandCategory("Dialogue")]
    public static void CancelChoice()
    {
        PlayerCharacter.main.CancelChoice();
    }

    [Depricated]
    [CommandCategory("Dialogue")]
    public static IEnumerator UntranslatedDialog(Speaker speaker, string text, float duration = 2)
    {
        text = text.Replace("\\n", "\n");
        speaker.PlayDialog(text, "", duration);
        while (speaker.isPlaying) { yield return null; }
    }

    [CommandCategory("General")]
    [AlwaysActive]
    [NodeWidth(100)]
    public static IEnumerator Wait(float time = 1.0f)
    {
        yield return new WaitForSeconds(time);
    }

    [CommandCategory("Scripts")]
    public static void InterruptScript(Script script, bool soft = true)
    {
        if (script == null) { return; }
        script.Pause(soft);
    }

    [CommandCategory("Scripts")]
    public static void ResumeScript(Script script)
    {
        if (script == null) { return; }
        script.Resume();
    }

    [CommandCategory("Scripts")]
    public static void StopScript(Script script, bool soft = true)
    {
        if (script == null) { return; }
        script.Stop(soft);
    }

    [CommandCategory("Scripts")]
    public static void RunScript(Script script)
    {
        if (script == null) { return; }
        script.Run();
    }

    [CommandCategory("Scripts")]
    public static IEnumerator RunScriptAndWait(Script script)
    {
        if (script == null) { yield break; }
        script.Run();
        while (script.isBusy) { yield return null; }
    }

    [CommandCategory("Scripts")]
    public static bool IsScriptRunning(Script script)
    {
        if (script == null) { return false; }
        return script.isBusy;
    }

    [CommandCategory("Scripts")]
    public static IEnumerator WaitForScript(Script script)
    {
        if (script == null) { yield break; }
        while (script.isBusy) { yield return null; }
    }

    [CommandCategory("Scripts")]
    public static IEnumerator InterruptAndWait(Script script)
    {
        if (script == null) { yield break; }
        script.Pause(true);
        while (script.isBusy) { yield return null; }
    }

    [CommandCategory("Scripts")]
    public static void RunScriptFromEntry(Script script, string entryPoint)
    {
        if (script == null) { return; }
        if (!script.RunFromEntryPoint(entryPoint)) { Debug.LogError("Entry node '" + entryPoint + "' was not found!"); }
    }

    [CommandCategory("Scripts")]
    public static void StopScriptsOnChannel(ScriptChannel channel, bool soft = true, ScriptThreadMetaData meta = null)
    {
        if (channel == null) { return; }
        channel.StopChannel(soft, meta.threadRef.scriptRef);
    }

    [CommandCategory("Scripts")]
    public static void SetBookmark(string entryPoint, ScriptThreadMetaData meta)
    {
        if (meta.threadRef.scriptRef.channel != null)
        {
            meta.threadRef.scriptRef.channel.Bookmark(meta.threadRef.scriptRef, entryPoint);
        }
        else
        {
            Debug.LogWarning("Tried setting bookmark to '" + entryPoint + "' but the script is not assigned to a channel!");
            return;
        }
    }

    [CommandCategory("Scripts")]
    public static void RunBookmark(ScriptChannel channel)
    {
        if (channel == null) { return; }
        channel.RunBookmark();
    }

    [CommandCategory("Scripts")]
    public static void ClearBookmark(ScriptChannel channel)
    {
        if (channel == null) { return; }
        channel.ClearBookmark();
    }

    [CommandCategory("Scripts")]
    public static void ClearSavedBookmark()
    {
        ScriptChannel.ScriptChannelManager.main.ClearAllStates();
    }

    [CommandCategory("Scripts")]
    public static bool HasBookmark(ScriptChannel channel)
    {
        if (channel == null) { return false; }
        return channel.HasBookmark();
    }

    [CommandCategory("Math")]
    public static float DistanceBetween(Transform a, Transform b)
    {
        return (a.position - b.position).magnitude;
    }

    [CommandCategory("Platform")]
    [AlwaysActive]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(bool))]
    [HideNextLastPorts]
    public static bool IsMobilePlatform()
    {
        #if UNITY_IOS || UNITY_ANDROID
        return true;
        #else
        return false;
        #endif
    }

    public static bool IsSwitch()
    {
        return false;
    }

    [CommandCategory("Platform")]
    [AlwaysActive]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(bool))]
    [HideNextLastPorts]
    public static bool IsLowMobilePlatform()
    {
        #if LOW_MOBILE
        return true;
        #else
        return false;
        #endif
    }

    [CommandCategory("General")]
    [AlwaysActive]
    [HideNextLastPorts]
    [DisableCopies]
    [NodeWidth(150)]
    public static PlayerCharacter GetPlayerActor()
    {
        return PlayerCharacter.main;
    }

    [CommandCategory("General")]
    [ParameterClassType("scene", "SceneSelectionParameter")]
    [ParameterClassType("spawnPoint", "SpawnPointSelectionParameter")]
    [ParameterClassType("spawnPoint", "SpawnPointSelectionParameter")]
    public static IEnumerator LoadScene(string scene, string spawnPoint, string loadSequence)
    {
        LevelLoader.main.showMenuOnLoad = false;
        LevelLoader.main.beginSceneOnLoad = true;

        LevelLoadSequence seq = new FadingLoadSequence();
        if (!string.IsNullOrEmpty(loadSequence))
        {
            Type type = Type.GetType(loadSequence);
            if (type != null && typeof(LevelLoadSequence).IsAssignableFrom(type))
            {
                object obj = Activator.CreateInstance(type);
                if (obj != null)
                {
                    LevelLoadSequence newSeq = obj as LevelLoadSequence;
                    if (newSeq != null)
                    {
                        seq = newSeq;
                    }
                }
            }
        }

        if (!string.IsNullOrEmpty(loadSequence))
        {
            Resources.UnloadUnusedAssets();
            yield return null;
            GC.Collect();
        }

        yield return LevelLoader.main.LoadLevel(scene, spawnPoint, seq);
    }

    [CommandCategory("General")]
    public static void SaveGame()
    {
        SaveUtility.SaveGame();
    }

    [CommandCategory("General")]
    public static void EnableAutoSave(bool on)
    {
        LevelLoader.main.autosaveEnabled = on;
    }

    [CommandCategory("General")]
    public static void UnloadGame()
    {
        SaveUtility.UnloadGame();
    }

    [CommandCategory("General")]
    public static void StartOver()
    {
        SaveUtility.DeleteAllProfiles();
        SaveUtility.UnloadGame();
    }

    [CommandCategory("General")]
    public static IEnumerator FadeToBlack(float time = 1)
    {
        yield return ColorCard.FadeToBlack(time);
    }

    [CommandCategory("General")]
    public static IEnumerator FadeToPicture(float time = 1)
    {
        yield return ColorCard.FadeToPicture(time);
    }

    [CommandCategory("General")]
    [NodeWidth(180)]
    public static void EnablePlayerControl(bool enable)
    {
        if (PlayerCharacter.main != null) { PlayerCharacter.main.SetEnabled(enable); }
        Interactable.EnableGlobalUse(enable);
    }

    [CommandCategory("General")]
    public static void SetTimeScale(float timeScale)
    {
        Time.timeScale = timeScale;
    }

    [CommandCategory("General")]
    public static void HDRumble(TextAsset rumble = null, int position = 0, float multi = 1)
    {
    }

    [CommandCategory("General")]
    public static void StopHDRumble(TextAsset clip = null)
    {
    }

    [CommandCategory("General")]
    public static void ControllerVibrate(float amount, float leftWeight = 1, float rightWeight = 1, float ltWeight = 0, float rtWeight = 0)
    {
        amount = Mathf.Clamp01(amount);
        leftWeight = Mathf.Clamp01(leftWeight);
        rightWeight = Mathf.Clamp01(rightWeight);
        ltWeight = Mathf.Clamp01(ltWeight);
        rtWeight = Mathf.Clamp01(rtWeight);

        if ( InputManager.ActiveDevice != null )
        {
            InputManager.ActiveDevice.Vibrate(amount * Mathf.Max(leftWeight, ltWeight), amount * Mathf.Max(rightWeight, rtWeight));
        }
    }

    [CommandCategory("General")]
    public static void StopVibration()
    {
        ControllerVibrate(0, 1, 1, 0, 0);
    }

    [CommandCategory("General")]
    public static void ControllerPulse(float duration, float amount, float endAmount = 0, float leftWeight = 1, float rightWeight = 1, float ltWeight = 0, float rtWeight = 0)
    {
        YieldHelper.StartCoroutine(FadeVibration(amount, endAmount, leftWeight, rightWeight, ltWeight, rtWeight, duration));
    }

    static IEnumerator FadeVibration(float from, float to, float left, float right, float lt, float rt, float seconds)
    {
        float t = 0;
        while (t < seconds)
        {
            t += Time.unscaledDeltaTime;
            ControllerVibrate(Mathf.Lerp(from, to, t / seconds), left, right, lt, rt);
            yield return null;
        }
        StopVibration();
    }


    [CommandCategory("General")]
    public static void ConnectTrigger(Trigger trigger, Triggerable triggerable) 
    {
        if (trigger == null) { return; }
        trigger.triggerable = triggerable;
    }

    [CommandCategory("General")]
    public static void EngageLetterbox(bool enable = true)
    {
        Letterbox.main.Enable(enable);
    }

    [CommandCategory("General")]
    public static void SetObjectPosition(Transform obj, Transform locator, bool rotation)
    {
        if (obj == null) { return; }
        obj.transform.position = locator.position;
        if (rotation) { obj.transform.rotation = locator.rotation; }
    }

    [CommandCategory("Social")]
    public static void SetAchievement(string key)
    {
        Social.Active.ReportProgress(key, 100, (success) => Debug.Log("Achievment '" + key + "' success? " + success));
    }

    [CommandCategory("Tutorial")]
    public static void ActivateTutorial(string tutorial, float height = 0.25f, string targetID = "")
    {
        PlayerCharacter.main.GetComponent<OverheadTutorial>().TriggerTutorial(tutorial, height, targetID);
    }

    [CommandCategory("Tutorial")]
    public static void EndTutorial()
    {
        PlayerCharacter.main.GetComponent<OverheadTutorial>().EndTutorial();
    }

    #region Navigation

    [CommandCategory("Navigation")]
    public static void SetNavType(NavMeshTypeSwitch navSwitch, NavMeshSurfaceType surfaceType = NavMeshSurfaceType.Normal)
    {
        if (navSwitch == null) { return; }
        navSwitch.SetConstructNavType(surfaceType);
    }

    [CommandCategory("Navigation")]
    public static void SetNavJumpType(NavMeshTypeSwitch navSwitch, int up, int down)
    {
        if (navSwitch == null) { return; }
        navSwitch.construct.transitionAnimationIndexIn = up;
        navSwitch.construct.transitionAnimationIndexOut = down;
    }

    #endregion

    #region IAP

    [CommandCategory("IAP")]
    public static bool IsFullGameUnlocked()
    {
        return true;
    }

    [CommandCategory("IAP")]
    public static IEnumerator PromptFullGameUnlock()
    {
        yield break;
    }

    [CommandCategory("IAP")]
    public static IEnumerator ThankForPurchase()
    {
        LocalizationReference labels = LocalizationReference.GetMain("Labels");
        MessageScreen screen = MessageScreen.ShowOKScreen(GlobalValueManager.main.okMessage, labels.Translate("9906", Dialog.textLanguage), labels.Translate("9907", Dialog.textLanguage), labels.Translate("396769613", Dialog.textLanguage), () => { return true; });
        while (screen != null) { yield return null; }
    }

    #endregion

    #region Increadibly Exciting Obvovik's Commands

    [AlwaysActive]
    [CommandCategory("Literal Values")]
    [HideNextLastPorts]
    [HideParamPort("value")]
    [NodeWidth(160)]
    public static int Integer(int value)
    {
        return value;
    }

    [AlwaysActive]
    [CommandCategory("Literal Values")]
    [HideNextLastPorts]
    [HideParamPort("value")]
    [NodeWidth(160)]
    public static float Float(float value)
    {
        return value;
    }

    [AlwaysActive]
    [CommandCategory("Literal Values")]
    [HideNextLastPorts]
    [HideParamPort("value")]
    [NodeWidth(160)]
    public static string String(string value)
    {
        return value;
    }

    [AlwaysActive]
    [CommandCategory("Literal Values")]
    [HideNextLastPorts]
    [HideParamPort("value")]
    [NodeWidth(160)]
    public static bool Flag(bool value)
    {
        return value;
    }

    [CommandCategory("Objects")]
    public static void EnableCollider(Collider collider, bool on)
    {
        if (collider != null) { collider.enabled = on; }
    }
    
    [CommandCategory("Objects")]
    public static void FadeObject(SpriteRenderer sprite, float alpha)
    {
        if (sprite != null) { sprite.Fade(alpha, 0.5f); }
    }

    [CommandCategory("Objects")]
    public static void FadeUIObject(Graphic graphic, float alpha, float duration = 0.5f)
    {
        if (graphic != null) { graphic.CrossFadeAlpha(alpha, duration, false); }
    }

    [CommandCategory("Objects")]
    public static void ActivateObject(GameObject obj, bool active = true)
    {
        if (obj != null) { obj.SetActive(active); }
    }

    [HideNextLastPorts]
    [CommandCategory("Objects")]
    public static bool IsObjectActive(GameObject obj)
    {
        if (obj == null) { return false; }
        return obj.activeSelf;
    }

    [CommandCategory("Objects")]
    public static void EnableInteractable(Interactable trigger, bool enable = true)
    {
        if (trigger != null) { trigger.EnableUse(enable); }
    }

    [CommandCategory("Objects")]
    public static void EnableAllInteractables(bool enable = true)
    {
        Interactable.EnableGlobalUse(enable);
    }

    [CommandCategory("Objects")]
    public static IEnumerator FadeGlowingObject(GlowingObject obj, float intensity, float duration)
    {
        if (obj == null) { yield break; }
        float startInten = obj.intensity;

        float t = 0;
        while (t < 1)
        {
            t += (Time.deltaTime / duration);
            obj.intensity = Mathf.Lerp(startInten, intensity, t);
            yield return null;
        }
    }

    [CommandCategory("Particles")]
    public static void PlayParticle(ParticleSystem particle)
    {
        if (particle != null) { particle.Play(); }
    }

    [CommandCategory("Particles")]
    public static IEnumerator FadeParticle(FadeParticle particle, float targetPercent = 1.0f, float time = 1.0f)
    {
        if (particle == null) { yield break; }
        yield return YieldHelper.StartCoroutine(particle.FadeEmission(targetPercent, time));
    }
    
    [CommandCategory("Particles")]
    public static void StopParticle(ParticleSystem particle)
    {
        if (particle != null) { particle.Stop(); }
    }

    [CommandCategory("Particles")]
    public static void ControllConstantParticlesCount(ParticleSystem particle, int maxParticles, float emissionRate)
    {
        if (particle != null) { particle.SetEmissionRate(emissionRate); particle.SetMaxParticles(maxParticles); }
    }

    [CommandCategory("Particles")]
    public static IEnumerator FadeParticles(ParticleSystem particle, float targetRate, float duration)
    {
        if (particle == null) { yield break; }
        float startRate = particle.GetEmissionRate();

        float t = 0;
        while (t < 1)
        {
            t += (Time.deltaTime / duration);
            particle.SetEmissionRate(Mathf.Lerp(startRate, targetRate, t));
            yield return null;
        }

    }

    [AlwaysActive]
    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(int))]
    [HideNextLastPorts]
    public static int GetInteger(string key)
    {
        return GlobalVariableManager.main.GetInt(key);
    }

    [AlwaysActive]
    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(float))]
    [HideNextLastPorts]
    public static float GetFloat(string key)
    {
        return GlobalVariableManager.main.GetFloat(key);
    }

    [AlwaysActive]
    [Depricated]
    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(bool))]
    [HideNextLastPorts]
    public static bool GetBool(string key)
    {
        return GlobalVariableManager.main.GetFlag(key);
    }

    [AlwaysActive]
    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(bool))]
    [HideNextLastPorts]
    public static bool GetFlag(string key)
    {
        return GlobalVariableManager.main.GetFlag(key);
    }

    [AlwaysActive]
    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(string))]
    [HideNextLastPorts]
    public static string GetString(string key)
    {
        return GlobalVariableManager.main.GetString(key);
    }

    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(int))]
    public static void SetInteger(string key, int value)
    {
        GlobalVariableManager.main.SetInt(key, value);
    }

    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(float))]
    public static void SetFloat(string key, float value) 
    {
        GlobalVariableManager.main.SetFloat(key, value);
    }

    [Depricated]
    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(bool))]
    public static void SetBool(string key, bool value)
    {
        GlobalVariableManager.main.SetFlag(key, value);
    }
    
    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(bool))]
    public static void SetFlag(string key, bool value = true)
    {
        GlobalVariableManager.main.SetFlag(key, value);
    }

    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(string))]
    public static void SetString(string key, string value)
    {
        GlobalVariableManager.main.SetString(key, value);
    }

    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(int))]
    public static void IncrementInteger(string key, int increment = 1)
    {
        GlobalVariableManager.main.SetInt(key, GlobalVariableManager.main.GetInt(key) + increment);
    }

    [AlwaysActive]
    [CommandCategory("Variables")]
    [ParameterClassType("key", "GlobalVariableParameter", typeof(string))]
    [HideNextLastPorts]
    public static bool GetStringEqual(string key, string comparison)
    {
        return GlobalVariableManager.main.GetString(key) == comparison;
    }

    #endregion

    #region Oxenfree - Map
    [ParameterClassType("scene", "SceneSelectionParameter")]
    [CommandCategory("Oxenfree - Map")]
    public static void SetGoal(string scene, string goalTextKey = "")
    {
        MapInitializer.SetCurrentGoal(scene);
        if (goalTextKey != "") { MapInitializer.EnableWriting(goalTextKey); }
    }

    [CommandCategory("Oxenfree - Map")]
    public static void EnableMapWriting(string goalTextKey = "")
    {
        if (goalTextKey != "") { MapInitializer.EnableWriting(goalTextKey); }
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParameterClassType("scene", "SceneSelectionParameter")]
    [CommandCategory("Oxenfree - Map")]
    public static void SetCharacterLocation(string characterID, string scene)
    {
        MapInitializer.SetCharacterLocation(characterID, scene);
    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [CommandCategory("Oxenfree - Map")]
    public static void ClearCharacterLocation(string characterID)
    {
        MapInitializer.RemoveCharacterLocation(characterID);
    }

    [CommandCategory("Oxenfree - Map")]
    public static void ScratchOutLatestWriting()
    {
        MapInitializer.ClearLatestWriting();
    }

    [CommandCategory("Oxenfree - Map")]
    public static void ClearGoal()
    {
        MapInitializer.ClearCurrentGoal();
    }

    [ParameterClassType("scene", "SceneSelectionParameter")]
    [CommandCategory("Oxenfree - Map")]
    public static void AddBlockade(string scene)
    {
        MapInitializer.AddBlockade(scene);
    }

    [ParameterClassType("scene", "SceneSelectionParameter")]
    [CommandCategory("Oxenfree - Map")]
    public static void RemoveBlockade(string scene)
    {
        MapInitializer.RemoveBlockade(scene);
    }
    #endregion

    #region Oxenfree - Other
    [CommandCategory("Oxenfree - Other")]
    public static void SwitchFlashlight(CharacterFlashlight flashlight, bool on)
    {
        flashlight.TurnOn(on);
    }

    [CommandCategory("Oxenfree - Other")]
    public static void SwitchRadio(bool on)
    {
        if (on) { PlayerCharacter.main.TurnOnRadio(); }
        else { PlayerCharacter.main.TurnOffRadio(); }
    }

    [CommandCategory("Oxenfree - Other")]
    public static void ShowMap(bool on)
    {
        if (on) { PlayerCharacter.main.ShowMap(); }
        else { PlayerCharacter.main.HideMap(); }
    }

    [CommandCategory("Oxenfree - Other")]
    public static void EnableRadioInput(bool on)
    {
        PlayerCharacter.main.radioInputEnabled = on;
        if (on) { PlayerCharacter.main.StopTuneTarget(); }
    }

    [CommandCategory("Oxenfree - Other")]
    public static void EnableMapInput(bool on)
    {
        PlayerCharacter.main.mapInputEnabled = on;
        if (!on) { PlayerCharacter.main.HideMap(); }
    }

    [CommandCategory("Oxenfree - Other")]
    public static void EnableRadioStation(RadioStation station, bool on)
    {
        if (station != null) { station.isActive = on; }
    }

    [CommandCategory("Oxenfree - Other")]
    public static void SetTuneTarget(float station)
    {
        PlayerCharacter.main.SetTuneTarget(station);
    }

    [CommandCategory("Oxenfree - Other")]
    public static void EnableFire(Fire fire, bool on)
    {
        if (fire == null) { return; }
        fire.isOn = on;
    }

    [CommandCategory("Oxenfree - Other")]
    public static bool IsFireEnabled(Fire fire)
    {
        if (fire == null) { return false; }
        return fire.isOn;
    }

    [CommandCategory("Oxenfree - Other")]
    public static IEnumerator ColorCorrect(float r = 0, float g = 0, float b = 0, float dur = 1)
    {
        if (IsMobilePlatform()) { yield break; }
        if (Camera.main == null || Camera.main.GetComponent<ColorCorrectionCurves>() == null) { yield break; }
        AnimationCurve redCurve = Camera.main.GetComponent<ColorCorrectionCurves>().redChannel;
        AnimationCurve greenCurve = Camera.main.GetComponent<ColorCorrectionCurves>().greenChannel;
        AnimationCurve blueCurve = Camera.main.GetComponent<ColorCorrectionCurves>().blueChannel;
        Keyframe[] redKeys = redCurve.keys;
        Keyframe[] greenKeys = greenCurve.keys;
        Keyframe[] blueKeys = blueCurve.keys;

        float t = 0;
        while (t < dur)
        {
            t = Mathf.MoveTowards(t, dur, Time.deltaTime);
            for (int i = 0; i < redKeys.Length; i++)
            {
                redKeys[i].value += (r * Time.deltaTime) / dur;
                redCurve.MoveKey(i, redKeys[i]);
            }

            for (int i = 0; i < greenKeys.Length; i++)
            {
                greenKeys[i].value += (g * Time.deltaTime) / dur;
                greenCurve.MoveKey(i, greenKeys[i]);
            }

            for (int i = 0; i < blueKeys.Length; i++)
            {
                blueKeys[i].value += (b * Time.deltaTime) / dur;
                blueCurve.MoveKey(i, blueKeys[i]);
            }
            Camera.main.GetComponent<ColorCorrectionCurves>().UpdateParameters();
            yield return null;
        }
    }

    [CommandCategory("Oxenfree - Other")]
    public static void EngageTapePlayer(TapePlayer tape)
    {
        if (PlayerCharacter.main != null) { PlayerCharacter.main.EngageTapePlayer(tape); }
    }

    [CommandCategory("Oxenfree - Other")]
    public static void SetRenderTo(Camera camera, Renderer renderer)
    {
        if (camera == null) { return; }
        Debug.Log("setRender");
        if (camera.GetComponent<RenderToMaterial>() == null)
        {
            camera.gameObject.AddComponent<RenderToMaterial>();
        }
        camera.GetComponent<RenderToMaterial>().destination = renderer;
        camera.GetComponent<RenderToMaterial>().SetDestinationMaterial();
    }

    [CommandCategory("Oxenfree - Other")]
    public static void ScreenShake(float weight)
    {
        if (Camera.main.GetComponent<Animator>() != null)
        {
            Camera.main.GetComponent<Animator>().SetLayerWeight(2, weight);
        }
    }

    [CommandCategory("Oxenfree - Other")]
    public static void SetGhostEffect(FullScreenGhostEffect effectObj, int stage)
    {
        if (effectObj == null) { return; }
        effectObj.SetStage(stage);
    }

    [CommandCategory("Oxenfree - Other")]
    public static void GlitchEffect(FullScreenGhostEffect camera, float time = 0.25f)
    {
        if (camera == null) { return; }
        camera.ScreenGlitch(time);
    }

    [CommandCategory("Oxenfree - Other")]
    public static IEnumerator GlitchEffectV2(Animator camera, bool last = false)
    {
        if (camera == null) { yield break; }
        camera.GetComponent<GlitchEffect>().enabled = true;
        camera.SetLayerWeight(1, 1);
        if (last) { camera.Play("VCRGlitchEnd", 1); }
        else { camera.Play("VCRGlitch", 1); }
        yield return new WaitForSeconds(1.0f);
        if (last) { camera.GetComponent<GlitchEffect>().enabled = false; }
    }

    [CommandCategory("Oxenfree - Other")]
    public static void SetSeamlessGlitchReady(bool on = true, AudioClip clip = null)
    {
        SeamlessGlitchLoadSequence.clip = clip;
        SeamlessGlitchLoadSequence.readyToLoad = on;
    }

    [CommandCategory("Oxenfree - Other")]
    public static void SetNoiseAmount(FullScreenGhostEffect camera, float amount = 0.0f)
    {
        camera.noiseAmount = amount;
        if (amount > 0) { camera.enabled = true; }
        else { camera.enabled = false; }
    }

    [CommandCategory("Oxenfree - Other")]
    public static void SetCharactersToFrame(List<string> characters)
    {
        List<Actor> actors = new List<Actor>();
        foreach(string c in characters)
        {
            CharacterEntry entry = CharacterDatabase.main.GetEntryByName(c);
            if (entry != null)
            {
                if (entry.runtimeActor)
                {
                    actors.Add(entry.runtimeActor);
                    continue;
                }
            }
            Debug.LogWarning("Actor not found: '" + c + "'");
        }
        CameraNodeFrameCharacters.SetActorsToFollow(actors);
    }

    [CommandCategory("Oxenfree - Other")]
    public static void SetCameraParallaxLocator(CameraRig rig, Transform locator)
    {
        CameraNodeParallax node = rig.GetNode<CameraNodeParallax>();
        if (node != null)
        {
            node.centerPoint = locator;
        }
    }

    [CommandCategory("Oxenfree - Other")]
    public static void PreparePush(FollowCharacter followComp, bool on)
    {
        if (followComp == null) { return; }
        followComp.enabled = on; 
    }

    [CommandCategory("Oxenfree - Other")]
    public static void SetGlow(GlowingObject obj, float target, float time)
    {
        if (obj == null) { return; }
        obj.FadeIntensity(target, time);
    }

    [CommandCategory("Oxenfree - Other")]
    public static void ShowTimestamp(Timestamp prefab, string timeString)
    {
        ((Timestamp)MainCanvas.main.InstantiateUI(prefab)).SetText(timeString);
    }
    #endregion

    #region Oxenfree - Social
    [CommandCategory("Oxenfree - Social")]
    public static void UploadChoices()
    {
        Debug.Log("Attempting to upload choices...");
        SocialInitExtention.InitSocial(null);
        Social.Active.Authenticate(Social.localUser, DoUpload);
    }

    static void DoUpload(bool success)
    {
        if (success)
        {
            Debug.Log("Authenticated: " + Social.localUser.userName);
            SocialDBTable.instance.UploadChoices();
        }
        else { Debug.LogError("Choice upload failed."); }
    }

    [CommandCategory("Oxenfree - Social")]
    public static void DownloadChoices()
    {
        SocialInitExtention.InitSocial(null);
        Social.Active.Authenticate(Social.localUser, DoDownload);
    }

    static void DoDownload(bool success)
    {
        if (success)
        {
            Debug.Log("Authenticated: " + Social.localUser.userName);
            SocialDBTable.instance.LoadRemoteChoicesFromFriends();
        }
        else
        {
            Debug.Log("Did not authenticate, trying anon: " + Social.localUser.userName);
            SocialDBTable.instance.LoadRemoteChoicesFromAnon();
        }
    }

    [HideDefaultNextNode]
    [MultipleChoiceNode("Answer 1", "Answer 2", "Answer 3", "Answer 4")]
    [CommandCategory("Oxenfree - Social")]
    public static void RemoteChoiceSplit(SocialQuestion question = SocialQuestion.WoodsQuestion, ScriptThreadMetaData data = null)
    {
        SocialDBTable.SocialChoice choice = null;
        switch (question)
        {
            case SocialQuestion.WoodsQuestion:
                choice = SocialDBTable.instance.choice1;
            break;
            case SocialQuestion.MilnerQuestion:
                choice = SocialDBTable.instance.choice2;
                break;
            case SocialQuestion.AdlerQuestion:
				choice = SocialDBTable.instance.choice3; 
            break;
            default:
            {
                Debug.LogError("Invalid question number! Should be between 1 and 3");
            }
            break;
        }

        if (choice != null)
        {
            if (choice.choiceValue > 0 && choice.choiceValue < 4)
            {
                Debug.Log("Using choice " + question.ToString() + " from " + choice.playerName + " with a value of " + choice.choiceValue);
                data.TriggerParallelThread("Answer " + choice.choiceValue);
            }
            else
            {
                Debug.Log("Choice was not properly loaded. Picking a random choice instead.");
                choice.choiceValue = UnityEngine.Random.Range(1, 4);
                choice.playerName = "";
                data.TriggerParallelThread("Answer " + choice.choiceValue);
            }
        }
    }

    [CommandCategory("Oxenfree - Social")]
    public static void LockRemoteChoice(SocialQuestion question = SocialQuestion.WoodsQuestion)
    {
        SocialDBTable.SocialChoice choice = null;
        switch (question)
        {
            case SocialQuestion.WoodsQuestion:
                choice = SocialDBTable.instance.choice1;
                break;
            case SocialQuestion.MilnerQuestion:
                choice = SocialDBTable.instance.choice2;
                break;
            case SocialQuestion.AdlerQuestion:
                choice = SocialDBTable.instance.choice3;
                break;
            default:
                {
                    Debug.LogError("Invalid question number! Should be between 1 and 3");
                }
                break;
        }

        if (choice != null)
        { 
            choice.locked = true;
        }
    }

    [CommandCategory("Oxenfree - Social")]
    public static void InitiateFauxChoice(FauxSelection selection)
    {
        selection.InitiateChoice();
    }

    [CommandCategory("Oxenfree - Social")]
    public static void SelectFauxChoice(FauxSelection selection, int num)
    {
        selection.ChooseChoice(num);
    }

    [CommandCategory("Oxenfree - Social")]
    public static void Set3DTextWithUsername(TextMesh textObj, SocialQuestion question = SocialQuestion.WoodsQuestion )
    {
        switch (question)
        {
            case SocialQuestion.WoodsQuestion:
                textObj.text = SocialDBTable.instance.choice1.playerName;
                break;
            case SocialQuestion.MilnerQuestion:
                textObj.text = SocialDBTable.instance.choice2.playerName;
                break;
            case SocialQuestion.AdlerQuestion:
                textObj.text = SocialDBTable.instance.choice3.playerName;
                break;
            default:
                {
                    Debug.LogError("Invalid question number! Should be between 1 and 3");
                }
                break;
        }
    }

    [CommandCategory("Oxenfree - Social")]
    public static void SetCopycatSetting(Copycat copycat, bool followPosRot)
    {
        copycat.followPosRot = followPosRot;
    }

    [CommandCategory("Oxenfree - Social")]
    public static void EnableCopycat(Copycat copycat, bool on)
    {
        if (copycat == null) { return; }
        copycat.enabled = on;
        if (!on)
        {
            copycat.GetComponent<Animator>().SetFloat("InputSpeed", 0);
        }
    }

    [CommandCategory("Oxenfree - Social")]
    public static void SetCopycat(Animator copycat, Animator target)
    {
        if (copycat == null) { return; }
        Copycat comp = copycat.GetComponent<Copycat>();
        if (comp == null)
        {
            comp = copycat.gameObject.AddComponent<Copycat>();
        }
        comp.enabled = true;
    }

    [CommandCategory("Oxenfree - Social")]
    public static void EnableGhostMirror(GhostMirror mirror, bool on, bool includeEffects = true)
    {
        if (mirror == null) { return; }
        if (on)
        {
            mirror.SetToGhost(includeEffects);
        }
        else
        {
            mirror.SetToNormal(includeEffects);
        }
    }

    [CommandCategory("Oxenfree - Social")]
    public static void AuthenticateUser()
    {
        SocialInitExtention.InitSocial(null);
        Social.Active.Authenticate(Social.localUser, (bool success) => { Debug.Log("Auth success? : " + success); });
    }

    [HideNextLastPorts]
    [CommandCategory("Oxenfree - Social")]
    public static string GetUsername()
    {
        if (Social.Active.localUser.authenticated)
        {
            return Social.Active.localUser.userName;
        }
        else
        {
            return "";
        }
    }

    [CommandCategory("Oxenfree - Social")]
    public static void SetTextMesh(TextMesh mesh, string text)
    {
        if (mesh == null) { return; }
        mesh.text = text;
    }
    #endregion

    #region Oxenfree - Other #2
    [CommandCategory("Oxenfree - Other")]
    public static void UnlockSecret(string secretID)
    {
        SecretManager.main.UnlockSecret(secretID);
    }

    [HideNextLastPorts]
    [CommandCategory("Oxenfree - Other")]
    public static bool IsSecretUnlocked(string secretID)
    {
        return SecretManager.main.IsSecretUnlocked(secretID);
    }

    [HideNextLastPorts]
    [CommandCategory("Oxenfree - Other")]
    public static bool IsNoteUnlocked(string noteID)
    {
        return CollectableNoteManager.main.IsNoteUnlocked(noteID);
    }

    [CommandCategory("Oxenfree - Other")]
    public static void UnlockNote(string noteID, NotesScreen screenPrefab)
    {
        CollectableNoteManager.main.UnlockNote(noteID);
        if (screenPrefab != null)
        {
            _notesScreen = MonoBehaviour.Instantiate(screenPrefab);
            _notesScreen.GetComponent<CanvasGroup>().alpha = 0;
            YieldHelper.StartCoroutine(_notesScreen.GetComponent<CanvasGroup>().FadeUnscaled(1, 0.2f));
            _notesScreen.ShowNoteIfFound(noteID);
            _notesScreen.PlayNoteAudioIfFound(noteID);

            _notesScreen.onResume += OnResume;
            Time.timeScale = 0;
            AudioListener.pause = true;
        }
    }

    static private void OnResume()
    {
        YieldHelper.StartCoroutine(_notesScreen.GetComponent<CanvasGroup>().FadeUnscaled(0, 0.2f));
        YieldHelper.StartCoroutine(Unpause(0.2f));
    }

    static private IEnumerator Unpause(float wait)
    {
        yield return WaitForUnscaledSeconds.Wait(0.2f);
        _notesScreen.gameObject.SetActive(false);
        Time.timeScale = 1;
        AudioListener.pause = false;
        GameObject.Destroy(_notesScreen.gameObject, 0.05f);
    }

    [CommandCategory("Oxenfree - Other")]
    public static void UnlockPhoto(string photoName, bool notify = true)
    {
        PolaroidManager.TakePhoto(photoName, notify);
    }

    //Routine is designed to remove the deep link notify preferences a few seconds after starting it
    static private IEnumerator RemoveDeepLink()
    {
        yield return new WaitForSeconds(8);
        UIMenu.ClearDeepLink();
    }

    [CommandCategory("Oxenfree - Other")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    public static void ShowThoughtBubble(string characterID, Sprite sprite)
    {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if (entry != null)
        {
            if (entry.runtimeActor != null)
            {
                entry.runtimeActor.GetComponent<Speaker>().ShowThoughtBubble(sprite);
                return;
            }
        }
    }

    [CommandCategory("Oxenfree - Other")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    public static void HideThoughtBubble(string characterID)
    {
        CharacterEntry entry = CharacterDatabase.main.GetEntry(characterID);
        if (entry != null)
        {
            if (entry.runtimeActor != null)
            {
                entry.runtimeActor.GetComponent<Speaker>().HideThoughtBubble();
                return;
            }
        }
    }

    [HideNextLastPorts]
    [CommandCategory("Oxenfree - Other")]
    public static bool HasBeenSilentWholeGame()
    {
        return AchievementRecords.main.allChoicesSilent;
    }

    [HideNextLastPorts]
    [CommandCategory("Oxenfree - Other")]
    public static bool HasTalkedWholeGame()
    {
        return AchievementRecords.main.allChoicesTaken;
    }

    [CommandCategory("Oxenfree - Other")]
    public static void SetTalkSelectionPrefab(TalkSelection prefab)
    {
        PlayerCharacter.main.SetTalkSelectionPrefab(prefab);
    }

    [CommandCategory("Oxenfree - Other")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    public static void PosessCharacter(string characterID, Material scaryMaterial)
    {
        CharacterProps props = CharacterDatabase.main.GetEntry(characterID).runtimeActor.GetComponent<CharacterProps>();
        props.EnableProp("scary_eyes");
        props.EnableProp("scary_prt");
        props.characterRenderer.material = scaryMaterial;
        props.gameObject.layer = LayerMask.NameToLayer("PosessedCharacters");
    }

    [CommandCategory("Oxenfree - Other")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    public static void UnposessCharacter(string characterID, Material normalMaterial)
    {
        CharacterProps props = CharacterDatabase.main.GetEntry(characterID).runtimeActor.GetComponent<CharacterProps>();
        props.characterRenderer.material = normalMaterial;
        props.DisableProp("scary_eyes");
        props.DisableProp("scary_prt");
        props.gameObject.layer = LayerMask.NameToLayer("Characters");
    }

    [CommandCategory("Oxenfree - Other")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    public static void FlattenCharacter(string characterID, bool flat)
    {
        CharacterProps props = CharacterDatabase.main.GetEntry(characterID).runtimeActor.GetComponent<CharacterProps>();
        if (flat)
        {
            props.DecreaseCount();
        }
        else
        {
            props.IncreaseCount();
        }
    }

    [CommandCategory("Oxenfree - Other")]
    public static void KillPortal(Portal portal)
    {
        if (portal == null) { return; }
        portal.KillPortal();
    }

    [CommandCategory("Oxenfree - Other")]
    public static void SetActiveTouchRect(TouchRect rects, bool actve)
    {
        if(rects == null){return;}
        rects.IsActiveZone = actve;
    }
    [CommandCategory("Oxenfree - Other")]
    public static void RefreshRadio()
    {
        if(PlayerCharacter.main != null)
        {
            PlayerCharacter.main.CreateRadio();
        }
    }
    #endregion

    #region Oxenfree - Party
    [CommandCategory("Oxenfree - Party")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    public static void AddToParty(string characterID)
    {
        Party.AddToParty(characterID);
    }

    [CommandCategory("Oxenfree - Party")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    public static void RemoveFromParty(string characterID)
    {
        Party.RemoveFromParty(characterID);
    }

    [CommandCategory("Oxenfree - Party")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [ParamDisplayName("characterID", "Character")]
    public static void ClearParty()
    {
        Party.ClearParty();
    }

    [CommandCategory("Oxenfree - Party")]
    public static void SpawnParty(Transform location, bool autoFollow = true)
    {
        if (location == null) { Debug.LogWarning("Location for SpawnParty is null!"); return; }
        List<string> members = Party.GetPartyMembers();
        for (int i = 0; i < members.Count; i++)
        {
            string m = Party.GetPartyMembers()[i];
            SpawnCharacter(m, location);
            if (autoFollow)
            {
                (GetCharacter(m) as NonPlayerCharacter).SetFollow(GetPlayerActor().transform, 2 + i * 2, 4 + i * 2);
            }
        }
    }
    #endregion

    #region ObvovikNodes

    [CommandCategory("ObvovikNodes")]
    [NodeWidth(150)]
    public static IEnumerator QuickGlitch(float intensity, float glitchtime, bool stay = false)
    {

        FullScreenGhostEffect ghostEffect = Camera.main.GetComponent<FullScreenGhostEffect>();

        if (ghostEffect == null) { yield break; }

        ghostEffect.useStages = false; // old stage-based system turned off


        ghostEffect.enabled = true;
        ghostEffect.noiseThreshold = 0; // want some glitched rows
        ghostEffect.noiseAmount = intensity;

        if (!stay)
        {
            yield return new WaitForSeconds(glitchtime);
            ghostEffect.noiseAmount = 0;
            ghostEffect.enabled = false;
        }

        else
        {
            yield return null;
        }

    }

    [CommandCategory("ObvovikNodes")]
    public static IEnumerator QuickColorShift(float r, float g, float b, float colorshitftime, bool stay)
    {
		if (IsMobilePlatform()) { yield break; }
        if (Camera.main == null) { yield break; }
        ColorCorrectionCurves ccc = Camera.main.GetComponent<ColorCorrectionCurves>();
        if (ccc == null) { yield break; }

        ccc.enabled = true;

        AnimationCurve redCurve = ccc.redChannel;
        AnimationCurve greenCurve = ccc.greenChannel;
        AnimationCurve blueCurve = ccc.blueChannel;

        Keyframe[] redKeys = redCurve.keys;
        Keyframe[] greenKeys = greenCurve.keys;
        Keyframe[] blueKeys = blueCurve.keys;

        for (int i = 0; i < redKeys.Length; i++)
        {
            redKeys[i].value += r;
            redCurve.MoveKey(i, redKeys[i]);
        }

        for (int i = 0; i < greenKeys.Length; i++)
        {
            greenKeys[i].value += g;
            greenCurve.MoveKey(i, greenKeys[i]);
        }

        for (int i = 0; i < blueKeys.Length; i++)
        {
            blueKeys[i].value += b;
            blueCurve.MoveKey(i, blueKeys[i]);
        }
        ccc.UpdateParameters();

        if (!stay)
        {
            yield return new WaitForSeconds(colorshitftime);

            for (int i = 0; i < redKeys.Length; i++)
            {
                redKeys[i].value -= r;
                redCurve.MoveKey(i, redKeys[i]);
            }

            for (int i = 0; i < greenKeys.Length; i++)
            {
                greenKeys[i].value -= g;
                greenCurve.MoveKey(i, greenKeys[i]);
            }

            for (int i = 0; i < blueKeys.Length; i++)
            {
                blueKeys[i].value -= b;
                blueCurve.MoveKey(i, blueKeys[i]);
            }
            ccc.UpdateParameters();
        }
        else
        {
            yield return null;
        }
    }

    [CommandCategory("ObvovikNodes")]
    public static void SetColorShift(float r, float g, float b)
    {
		if (IsMobilePlatform()) { return; }
        if (Camera.main == null) { return; }
        ColorCorrectionCurves ccc = Camera.main.GetComponent<ColorCorrectionCurves>();
        if (ccc == null) { return; }

        ccc.enabled = true;

        AnimationCurve redCurve = ccc.redChannel;
        AnimationCurve greenCurve = ccc.greenChannel;
        AnimationCurve blueCurve = ccc.blueChannel;

        Keyframe[] redKeys = redCurve.keys;
        Keyframe[] greenKeys = greenCurve.keys;
        Keyframe[] blueKeys = blueCurve.keys;

        for (int i = 0; i < redKeys.Length; i++)
        {
            redKeys[i].value = r + i;
            redCurve.MoveKey(i, redKeys[i]);
        }

        for (int i = 0; i < greenKeys.Length; i++)
        {
            greenKeys[i].value = g + i;
            greenCurve.MoveKey(i, greenKeys[i]);
        }

        for (int i = 0; i < blueKeys.Length; i++)
        {
            blueKeys[i].value = b + i;
            blueCurve.MoveKey(i, blueKeys[i]);
        }
        ccc.UpdateParameters();

    }

	public static void InvertColorShift()
	{
		if (IsMobilePlatform()) { return; }
		if (Camera.main == null) { return; }
		ColorCorrectionCurves ccc = Camera.main.GetComponent<ColorCorrectionCurves>();
		if (ccc == null) { return; }

		ccc.enabled = true;

		AnimationCurve redCurve = ccc.redChannel;
		AnimationCurve greenCurve = ccc.greenChannel;
		AnimationCurve blueCurve = ccc.blueChannel;

		Keyframe[] redKeys = redCurve.keys;
		Keyframe[] greenKeys = greenCurve.keys;
		Keyframe[] blueKeys = blueCurve.keys;

		for (int i = 0; i < redKeys.Length; i++)
		{
			redKeys[i].value = 0;
			redCurve.MoveKey(i, redKeys[i]);
		}

		for (int i = 0; i < greenKeys.Length; i++)
		{
			greenKeys[i].value = 0;
			greenCurve.MoveKey(i, greenKeys[i]);
		}

		for (int i = 0; i < blueKeys.Length; i++)
		{
			blueKeys[i].value = 0;
			blueCurve.MoveKey(i, blueKeys[i]);
		}
		ccc.UpdateParameters();

	}

	[CommandCategory("ObvovikNodes")]
    public static void ResetColorCorrect()
    {
		if (IsMobilePlatform()) { return; }
        if (Camera.main == null) { return; }
        ColorCorrectionCurves ccc = Camera.main.GetComponent<ColorCorrectionCurves>();
        if (ccc == null) { return; }

        ccc.enabled = false;

        AnimationCurve redCurve = ccc.redChannel;
        AnimationCurve greenCurve = ccc.greenChannel;
        AnimationCurve blueCurve = ccc.blueChannel;

        Keyframe[] redKeys = redCurve.keys;
        Keyframe[] greenKeys = greenCurve.keys;
        Keyframe[] blueKeys = blueCurve.keys;

        redKeys[0].value = 0;
        redKeys[redKeys.Length - 1].value = 1;

        blueKeys[0].value = 0;
        blueKeys[blueKeys.Length - 1].value = 1;

        greenKeys[0].value = 0;
        greenKeys[greenKeys.Length - 1].value = 1;

        redCurve.MoveKey(0, redKeys[0]);
        redCurve.MoveKey(redKeys.Length - 1, redKeys[redKeys.Length - 1]);

        blueCurve.MoveKey(0, blueKeys[0]);
        blueCurve.MoveKey(blueKeys.Length - 1, blueKeys[blueKeys.Length - 1]);

        greenCurve.MoveKey(0, greenKeys[0]);
        greenCurve.MoveKey(greenKeys.Length - 1, greenKeys[greenKeys.Length - 1]);

        ccc.UpdateParameters();
    }

    [CommandCategory("ObvovikNodes")]
    public static void LockAndCutToCamAndLetterBox(CameraRig cam, bool hardcut, bool letterbox)
    {
        LockCamera(false);
        CutToCam(cam, hardcut, null, 0);
        LockCamera(true);
        if (letterbox)
        {
            LetterboxMode(true, null);
        }
    }

    [CommandCategory("ObvovikNodes")]
    public static IEnumerator CutToCamAndBack(CameraRig camCutTo, CameraRig camCutBackTo, bool hardcut, float time)
    {
        LockCamera(false);
        CutToCam(camCutTo, hardcut, null, 0);
        LockCamera(true);
        yield return new WaitForSeconds(time);
        LockCamera(false);
        CutToCam(camCutBackTo, hardcut, null, 0);
    }

    [CommandCategory("ObvovikNodes")]
    public static IEnumerator CrossFadePitch(AudioSource soundFrom, AudioSource soundTo, float fadeTime, float startTime, bool loop)
    {
        MasterVolumeManager.main.ProcessAudioSource(soundFrom);
        MasterVolumeManager.main.ProcessAudioSource(soundTo);

        // Fade out of old source
        FadePitch(soundFrom, 0, fadeTime);

        // Start new source
        soundTo.pitch = 0;
        PlaySource(soundTo, startTime, loop);

        // Fade in for new source
        FadePitch(soundTo, 1, fadeTime);

        // Wait for time
        yield return new WaitForSeconds(fadeTime);

        // End source
        StopSource(soundFrom);
    }

    [CommandCategory("ObvovikNodes")]
    public static IEnumerator PitchUpTo(float pitchTo, AudioSource sound, float fadeTime, float startTime, bool loop)
    {
        MasterVolumeManager.main.ProcessAudioSource(sound);

        // Start new source

        sound.pitch = 0;
        PlaySource(sound, startTime, loop);

        // Fade in for new source
        FadePitch(sound, pitchTo, fadeTime);

        // Wait for time
        yield return new WaitForSeconds(fadeTime);

        if (!loop)
        {
            // End source
            StopSource(sound);
        }
    }


    [CommandCategory("ObvovikNodes")]
    public static void FadeSpriteOverTime(SpriteRenderer sprite, float startAlpha, float alpha, float time)
    {
        if (sprite == null) { return; }
        sprite.SetAlpha(startAlpha);
        sprite.Fade(alpha, time);
    }

    [CommandCategory("ObvovikNodes")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    public static void TeleportCharSFXGLitch(Transform loc, string characterID, AudioClip sound, AudioMixerGroup channel, float volume)
    {
        TeleportCharacter((NonPlayerCharacter)CharacterDatabase.main.GetEntry(characterID).runtimeActor, loc, true);
        YieldHelper.StartCoroutine(StaticScriptCommands.QuickGlitch(.05f, .1f, false));
        if (sound != null)
        {
            YieldHelper.StartCoroutine(StaticScriptCommands.PlaySoundOnce(sound, channel, volume));
        }
    }

    [CommandCategory("ObvovikNodes")]
    public static IEnumerator BuildCamShakeToDeadStop(float time, float intensity, bool dontStop)
    {
        float startT = Time.time;
        float currentT = 0;

        float tempIntensity = 0;
        while (currentT < time)
        {
            currentT = Time.time - startT;
            Camera.main.GetComponent<Animator>().SetLayerWeight(2, Mathf.Lerp(tempIntensity, intensity, currentT / time));
            yield return null;
        }
        if (!dontStop)
        {
            Camera.main.GetComponent<Animator>().SetLayerWeight(2, 0);
        }
    }

    [CommandCategory("ObvovikNodes")]
    public static void SetCameraShake(float intensity)
    {
        Camera.main.GetComponent<Animator>().SetLayerWeight(2, intensity);
    }

    [CommandCategory("ObvovikNodes")]
    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    public static IEnumerator DistortionFollow(Renderer cube, float startDistorVal, float endDistorVal, float time, float offSetY, float offSetZ, string characterID, bool trackhead, GameObject GO)
    {
        if (cube == null) { yield break; }
        cube.gameObject.SetActive(true);
        cube.material.SetFloat("_BumpDepth", startDistorVal);
        cube.GetComponent<FollowCharacter>().characterID = characterID;

        if (trackhead)
        {
            cube.GetComponent<FollowCharacter>().followBodyPart = trackhead;
            cube.GetComponent<FollowCharacter>().boneToFollow = HumanBodyBones.Head;
        }
        else
        {
            cube.GetComponent<FollowCharacter>().followBodyPart = false;
        }

        if (GO != null) //now we can use a gameObject on a track, so we can do a distortto obj
        {
            cube.GetComponent<FollowCharacter>().characterID = "";
            cube.transform.position = GO.transform.position;
        }


        if (offSetZ != 0) { cube.GetComponent<FollowCharacter>().offset = new Vector3(0, offSetY, offSetZ); }
        else { cube.GetComponent<FollowCharacter>().offset = new Vector3(0, offSetY, -1); }

        float startT = Time.time;
        float currentT = 0;

        float tempDistort = 0;
        while (currentT < time)
        {
            currentT = Time.time - startT;
            cube.material.SetFloat("_BumpDepth", Mathf.Lerp(tempDistort, endDistorVal, currentT / time));
            yield return null;
        }

        cube.material.SetFloat("_BumpDepth", 0);
        cube.gameObject.SetActive(false);
        cube.GetComponent<FollowCharacter>().characterID = "";
        cube.transform.position = new Vector3(-1000, -1000, -1000);
    }

    [ParameterClassType("g_layer", "AnimatorLayerParameter")]
    [ParameterClassType("g_animState", "AnimatorStateParameter")]
    [CommandCategory("ObvovikNodes")]
    public static void MoveGhostandAnim(Animator ghost, string g_layer, string g_animState, Transform ghostLoc, bool eyes, GameObject eyesGO)
    {
        if (ghost == null) { return; }
        ghost.gameObject.SetActive(true);

        if (ghost && ghostLoc)
        {
            ghost.gameObject.transform.position = ghostLoc.position;
            ghost.gameObject.transform.rotation = ghostLoc.rotation;
            if (eyes) { eyesGO.GetComponent<Renderer>().materials[0].SetFloat("_Intensity", 4); }
            else { eyesGO.GetComponent<Renderer>().materials[0].SetFloat("_Intensity", 0); }

            Animator animator = ghost;
            if (animator == null) { Debug.LogError("Could not find character with ID: " + ghost); }
            int layerIndex = animator.GetLayerIndex(g_layer);
            if (layerIndex < 0)
            {
                Debug.LogWarning("WARNING: Animation layer '" + g_layer + "' was not found on '" + animator.gameObject.name);
                layerIndex = 0;
            }

            animator.CrossFade(g_animState, 0f, layerIndex);
        }
    }

    [ParameterClassType("l_layer", "AnimatorLayerParameter")]
    [ParameterClassType("l_animState", "AnimatorStateParameter")]
    [CommandCategory("ObvovikNodes")]
    public static void MoveLightandAnim(Animator light, string l_layer, string l_animState, Transform lightLoc)
    {
        if (light == null) { return; }
        light.gameObject.SetActive(true);

        if (light && lightLoc)
        {
            light.gameObject.transform.position = lightLoc.position;
            light.gameObject.transform.rotation = lightLoc.rotation;

            Animator animator = light;
            if (animator == null) { Debug.LogError("Could not find character with ID: " + light); }
            int layerIndex = animator.GetLayerIndex(l_layer);
            if (layerIndex < 0)
            {
                Debug.LogWarning("WARNING: Animation layer '" + l_layer + "' was not found on '" + animator.gameObject.name);
                layerIndex = 0;
            }

            animator.CrossFade(l_animState, 0f, layerIndex);
        }

    }

    [CommandCategory("ObvovikNodes")]
    public static void GhostLightProps(Light light, bool setActive, Transform loc, float r, float g, float b, float a, float range, float intensity)
    {
        if (setActive == false && light != null) { light.gameObject.SetActive(false); return; }
        else if (setActive && light != null) { light.gameObject.SetActive(true); }

        if (light)
        {
            light.transform.position = loc.position;
            light.range = range;
            light.intensity = intensity;

            r = r / 255; //i like input of rgb values better than 0-1 but we can make it 0-255 in the inspector then make the float range
            g = g / 255;
            b = b / 255;
            a = a / 255;
            light.color = new Color(r,g,b,a);
        }
    }
    [CommandCategory("ObvovikNodes")]
    public static void MoveCube(float Zpos, GameObject cube)
    {
        if (cube == null) { return; }
        cube.transform.localPosition = new Vector3(cube.transform.localPosition.x, cube.transform.localPosition.y, Zpos);

    }

    [ParameterClassType("characterID", "CharacterSelectionParameter")]
    [CommandCategory("ObvovikNodes")]
    public static void RelativeAlexPosandFace(GameObject obj, string characterID, float xOffset)
    {
        Vector3 alexLoc = CharacterDatabase.main.GetEntry(characterID).runtimeActor.transform.position;
        obj.transform.position = new Vector3(alexLoc.x + xOffset, alexLoc.y, alexLoc.z);
        alexLoc.y = obj.transform.position.y;
        obj.transform.LookAt(alexLoc);
    }

    [CommandCategory("ObvovikNodes")]
    public static IEnumerator HangmanFill(Renderer sprite, float timeToFill, float waitTime, bool fadeOut)
    {
        yield return new WaitForSeconds(waitTime);

        float startT = Time.time;
        float currentT = 0;

        if(!fadeOut){
            while (currentT < timeToFill)
            {
                currentT = Time.time - startT;
                sprite.material.SetFloat("_Progress", Mathf.Lerp(0, 1, currentT / timeToFill));
                yield return null;
            }
        }
        else
        {
            float startValue = sprite.material.GetFloat("_Progress");
            while (currentT < timeToFill)
            {
                currentT = Time.time - startT;
                sprite.material.SetFloat("_Progress", Mathf.Lerp(startValue, 0, currentT / timeToFill));
                yield return null;
            }
        }

        sprite.material.SetFloat("Progress", 1);
    }
    [CommandCategory("ObvovikNodes")]
    public static void MoveAndRotate(GameObject go, Transform loc)
    {
        go.transform.position = loc.transform.position;
        go.transform.rotation = loc.transform.rotation;
    }

    [CommandCategory("ObvovikNodes")]
    public static void ChangeEnvironmentIntensity(GameObject go, float intensity) //used for a skybox, but could be anything with an emission shader on it
    {
        go.GetComponent<Renderer>().materials[0].SetFloat("_Intensity", intensity);
    }

    [CommandCategory("ObvovikNodes")]
    public static IEnumerator HandDrawIn(GameObject Go)
    {

        foreach (Transform child in Go.transform)
        {
            child.gameObject.SetActive(true);
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.001f, 0.1f));
        }
    }

    [CommandCategory("ObvovikNodes")]
    public static void StartClosedPortal(GameObject go)
    {
        go.GetComponent<ClosePortal>().reStart();
    }

    [CommandCategory("ObvovikNodes")]
    public static void UnderWaterEffect(bool on)
    {
        if (Camera.main.GetComponent<UnderwaterCamera>())
        {
            Camera.main.GetComponent<UnderwaterCamera>().enabled = on;

        }
    }
    #endregion

	#region NGP (New Game Plus)
	[CommandCategory("NGP")]
	public static void SetNGPAvailableIfAch()
	{
		if (!SettingToggle.GetAlwaysUserSpecificSettingStatic("ngp_achcheck", false))
		{
			SettingToggle.SetAlwaysUserSpecificSettingStatic("ngp_achcheck", true);

			Social.Active.LoadAchievements(achs =>
			{
                Debug.LogError("Achievments gathered: " + achs.Length);
				foreach (IAchievement a in achs)
				{
					if (a.id == "STORY_COMPLETE" || a.id == "1" )
					{
						if (a.completed)
						{
							SettingToggle.SetAlwaysUserSpecificSettingStatic("ngp_avail", true);
                            Debug.LogError("NGP IMMEDIATELY AVAILABLE - Achievement found: " + a.id);
							return;
						}
					}
				}
                Debug.LogError("NGP Achievement check failed.");
            });

		}
	}

	[CommandCategory("NGP")]
	public static void SetNGPActiveIfAvailable()
	{


        bool avail = SettingToggle.GetAlwaysUserSpecificSettingStatic("ngp_avail", false);
		if (!avail)
		{
			avail = SettingToggle.GetSetting("ngp_avail", false);
		}
        GlobalVariableManager.main.Set<bool>("ngp_active", avail);
		Debug.Log("NGP SET ACTIVE: " + avail);
    }

	[CommandCategory("NGP")]
	public static bool CheckNGPAvailable()
	{
		return (SettingToggle.GetAlwaysUserSpecificSettingStatic("ngp_avail", false) || SettingToggle.GetSetting("ngp_avail", false));
	}

	[CommandCategory("NGP")]
	public static bool CheckNewGamePlus()
	{
        return GlobalVariableManager.main.Get<bool>("ngp_active", false);
    }


    [CommandCategory("NGP")]
	public static void SetNewGamePlus(bool on)
	{
		SettingToggle.SetAlwaysUserSpecificSettingStatic("ngp_avail", on);
		if (!on) { SettingToggle.SetSettingStatic("ngp_avail", false); }
	}
	#endregion

    public static void ResetGame()
    {
        SceneManager.LoadScene("Credits");
    }

    public enum CharacterAlignment { FaceTowards, AlignWith }
    public enum SocialQuestion{WoodsQuestion = 1, MilnerQuestion, AdlerQuestion}
}

#endregion
