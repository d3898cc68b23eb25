/*
 * When the animator's CharacterProps has the named prop, entering the state runs EnableDelayed
 * after delay seconds and leaving it runs it at once. EnableDelayed assigns the prop to mount,
 * then enables or disables it by enable.
 */
using UnityEngine;
using System.Collections;

public class EnablePropState : StateMachineBehaviour {

	public string prop = "";
	public bool enable = true;
	public float delay = 0.5f;

	public string mount = "";
	
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{		
		if( animator.GetComponent<CharacterProps>() != null && animator.GetComponent<CharacterProps>().HasProp( prop ) )
		{
			YieldHelper.StartCoroutine( EnableDelayed( animator, delay ) );				
		}
	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if( animator.GetComponent<CharacterProps>() != null && animator.GetComponent<CharacterProps>().HasProp( prop ) )
		{
			YieldHelper.StartCoroutine( EnableDelayed( animator, 0.0f ) );				
		}
	}

	/// <summary>
	/// The animator and CharacterProps are checked again after the wait because the object may have
	/// been destroyed meanwhile; Unity's null comparison reports destroyed objects as null.
	/// </summary>
	IEnumerator EnableDelayed( Animator animator, float mydelay )
	{	
		yield return new WaitForSeconds( mydelay );
		
		if( animator != null && animator.GetComponent<CharacterProps>() != null )
		{
			animator.GetComponent<CharacterProps>().SetPropToMount( prop, mount );
			
			
			if( enable	)
			{	
				animator.GetComponent<CharacterProps>().EnableProp( prop );
			}
			else
			{
				animator.GetComponent<CharacterProps>().DisableProp( prop );
			}			
		}
	}
}
