/*
 * Toggle that copies its isOn state into an Animator bool named isOn, once at start and again on
 * every value change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using TelvaVo.WelvoNia;

namespace TelvaVo
{
	public class AnimatedToggle : Toggle
	{
		public Animator stateAnimator;

	    protected override void Start()
	    {
	        base.Start();
	        
	        // Falls back to an Animator on the same GameObject when none is assigned.
	        if (!stateAnimator)
	        {
	            stateAnimator = GetComponent<Animator>();
	        }

	        onValueChanged.AddListener((bool value) =>
	        {
	            UpdateState();
	        });
	        UpdateState();
	    }
	    
	    public virtual void UpdateState() 
	    {
	        if (stateAnimator) 
	        {
	            stateAnimator.SetBool("isOn", isOn);
	        }
	    }
	}
}
