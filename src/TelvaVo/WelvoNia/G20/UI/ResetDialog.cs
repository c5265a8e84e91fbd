/*
 * Confirmation dialog: the close and background buttons only hide it, while confirm hides it and
 * then raises ResetTriggered.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaVo.WelvoNia.G20.UI
{
	public class ResetDialog : GuiPanel
	{
		[SerializeField]
		private Button closeButton;
		[SerializeField]
		private Button backgroundButton;
		[SerializeField]
		private Button confirmButton;

		public event EventHandler ResetTriggered;


		protected override void Start()
		{
			base.Start();

			// Init events
			closeButton.onClick.AddListener(() => { OnCloseButtonPressed(); });
			backgroundButton.onClick.AddListener(() => { OnCloseButtonPressed(); });
			confirmButton.onClick.AddListener(() => { OnConfirmButtonPressed(); });
		}


		private void OnCloseButtonPressed()
		{
			Show(false);
		}


		private void OnConfirmButtonPressed()
		{
			// Hiding first means Closed fires before ResetTriggered, so subscribers see the dialog
			// already closed.
			Show(false);
			ResetTriggered?.Invoke(this, EventArgs.Empty);
		}
	}
}
