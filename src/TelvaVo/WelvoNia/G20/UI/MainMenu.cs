/*
 * Main menu whose slide-out part is driven by openToggle and menuPanelAnimator, apart from the
 * panel's own GuiPanel show state. Reset, video and info buttons raise ResetButtonPressed,
 * VideoButtonPressed or InfoButtonPressed and then close the slide-out; exit quits the
 * application.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaVo.WelvoNia.G20.UI
{
	public class MainMenu : GuiPanel
	{
		[SerializeField]
		private Toggle openToggle;
		[SerializeField]
		private Animator menuPanelAnimator;
		[SerializeField]
		private Button resetButton;
		[SerializeField]
		private Button exitButton;
		[SerializeField]
		private Button videoButton;
		[SerializeField]
		private InfoPanelButton[] infoPanelButtons;
		[SerializeField]
		private Button backgroundOverlay;
		
		// Passes the InfoPanelData of the pressed info button.
		public event EventHandler<InfoPanelDataEventArgs> InfoButtonPressed;

		public event EventHandler VideoButtonPressed;
		public event EventHandler ResetButtonPressed;


		protected override void Start()
		{
			base.Start();

			// Init events
			openToggle.onValueChanged.AddListener(Open);
			resetButton.onClick.AddListener(() => { OnResetButtonPressed(); });
			exitButton.onClick.AddListener(() => { OnExitButtonPressed(); });
			videoButton.onClick.AddListener(() => { OnVideoButtonPressed(); });
			backgroundOverlay.onClick.AddListener(() => { Open(false); });

			// Register infoPanel buttons event
			if (infoPanelButtons.Length == 0)
			{
				// With no buttons assigned, child InfoPanelButtons are searched, inactive ones
				// included.
				infoPanelButtons = GetComponentsInChildren<InfoPanelButton>(true);
			}

			foreach (InfoPanelButton infoButton in infoPanelButtons)
			{
				// Only buttons active themselves at Start get a listener; one activated later
				// stays unwired.
				if (infoButton.gameObject.activeSelf)
				{
					infoButton.Button.onClick.AddListener(
						() => { OnInfoButtonPressed(infoButton.Context); });

				}
			}
		}


		private void OnResetButtonPressed()
		{
			RaiseEvent(ResetButtonPressed);
			Open(false);
		}


		private void OnExitButtonPressed()
		{
			Application.Quit();
		}


		private void OnInfoButtonPressed(InfoPanelContext context)
		{
			InfoButtonPressed?.Invoke(this, new InfoPanelDataEventArgs(context.Data));
			Open(false);
		}


		private void OnVideoButtonPressed()
		{
			RaiseEvent(VideoButtonPressed);
			Open(false);
		}


		private void RaiseEvent(EventHandler handler)
		{
			handler?.Invoke(this, EventArgs.Empty);
		}


		private void Open(bool open)
		{
			menuPanelAnimator.SetBool("show", open);

			// When Open is called from a button, setting isOn fires openToggle's listener, which
			// calls Open again with the same value; this check then stops the recursion.
			if (openToggle.isOn != open)
				openToggle.isOn = open;

			backgroundOverlay.gameObject.SetActive(open);
		}


		public void CloseMenuImmediately()
		{
			Open(false);
			// A zero-length crossfade jumps straight to the Hidden state instead of animating out.
			menuPanelAnimator.CrossFade("Hidden", 0);
		}
	}
}
