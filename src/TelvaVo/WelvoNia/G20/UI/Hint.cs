/*
 * Serializable pair of a text key and an optional Animator; PlayHighlight fires its "highlight"
 * trigger and does nothing when none is assigned.
 */
using System;
using UnityEngine;


namespace TelvaVo.WelvoNia.G20.UI
{
	[Serializable]
	public class Hint
	{
		[SerializeField]
		private string textKey;

		[SerializeField]
		private Animator highlightAnimator;


		public void PlayHighlight()
		{
			if (highlightAnimator)
				highlightAnimator.SetTrigger("highlight");
		}


		public string GetTextKey()
		{
			return textKey;
		}
	}
}
