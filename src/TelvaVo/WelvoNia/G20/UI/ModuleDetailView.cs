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
			// Any explicit show or hide clears the pending flag and stops the pending coroutines,
			// so none of them reopens the panel.
			if (isWaitingForDelayedActivation)
			{
				isWaitingForDelayedActivation = false;
				StopAllCoroutines();
			}

			base.Show(show, immediately);
		}


		private IEnumerator ShowAfterDelay(float delay)
		{
			isWaitingForDelayedActivation = true;

			yield return new WaitForSeconds(delay);

			// Of two delays started in a row, the first one to finish shows the panel and stops the
			// other.
			if (isWaitingForDelayedActivation)
				Show(true);
		}
	}
}
