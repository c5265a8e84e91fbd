using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaVo.WelvoNia.G20.UI
{
	public class ModuleDetailView : GuiPanel
	{
		[SerializeField]
		private Button closeButton;

		private bool isWaitingForDelayedActivation;


		protected override void Start()
		{
			base.Start();

			closeButton.onClick.AddListener(() => { Show(false); });
		}


		/// <summary>
		/// Shows after the delay unless Show(bool) is called first, which cancels the pending
		/// activation.
		/// </summary>
		public void Show(float delay)
		{
			StartCoroutine(ShowAfterDelay(delay));
		}


		public override void Show(bool show, bool immediately = false)
		{
			// Any explicit show or hide clears the pending flag so a later coroutine will not
			// reopen the panel.
			if (isWaitingForDelayedActivation)
				isWaitingForDelayedActivation = false;

			base.Show(show, immediately);
		}


		private IEnumerator ShowAfterDelay(float delay)
		{
			isWaitingForDelayedActivation = true;

			yield return new WaitForSeconds(delay);

			// Starting two delays in a row leaves both coroutines running; the first one to finish
			// shows the panel.
			if (isWaitingForDelayedActivation)
				Show(true);
		}
	}
}
