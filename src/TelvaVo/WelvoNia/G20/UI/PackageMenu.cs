using System;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaVo.WelvoNia.G20.UI
{
	public class PackageMenu : GuiPanel
	{
		[SerializeField]
		private Toggle openButton;
		[SerializeField]
		private Toggle releaseToggle;
		[SerializeField]
		private Toggle pauseToggle;
		[SerializeField]
		private Animator menuAnimator;

		private PackageButton[] packageButtons;

		public event EventHandler<PackageSizeEventArgs> EntrySelected;
		public event EventHandler<BoolEventArgs> ReleaseStateChanged;


		// Start is called before the first frame update
		protected override void Start()
		{
			base.Start();

			// The open toggle only drives the menu animator; the panel's own shown state is
			// separate.
			openButton.onValueChanged.AddListener((bool value) => { OpenMenu(value); });
			releaseToggle.onValueChanged.AddListener((bool value) => { RaisePackagesReleased(value); });
			pauseToggle.onValueChanged.AddListener(
				(bool value) =>
				{
					// Simulation.Instance must exist before this panel's Start, or the
					// subscription further down throws.
					Simulation.Instance.Pause(value);

					// Show release toggle if not paused and packages are active.
					releaseToggle.GetComponent<Animator>().SetBool("show", !value && Simulation.Instance.PackageDispenser.GetNumberOfActivePackages() > 0);
				});

			// Register package buttons event
			packageButtons = GetComponentsInChildren<PackageButton>();

			foreach (PackageButton packageButton in packageButtons)
			{
				// Initialize every button for this specific PackageMenu
				if (!packageButton.Initialized)
					packageButton.Initialize();

				// Start order between objects is not fixed, so the button is initialized here in
				// case its own Start has not run yet.
				packageButton.Button.onClick.AddListener(() => { RaisePackageAdded(packageButton.PackageSize); });
			}

			// Hide pause and release buttons first
			pauseToggle.GetComponent<Animator>().SetBool("show", false);
			releaseToggle.GetComponent<Animator>().SetBool("show", false);

			// Register event to we can update the pause and release buttons when the number of packages changes
			Simulation.Instance.PackageDispenser.NumberOfPackagesChanged += OnNumberOfPackagesChanged;
		}


		private void OnNumberOfPackagesChanged(object sender, EventArgs e)
		{
			// Pause is offered only while packages are active; release is offered only while
			// packages are active and the simulation is not paused.
			bool anyPackages = Simulation.Instance.PackageDispenser.GetNumberOfActivePackages() > 0;

			pauseToggle.GetComponent<Animator>().SetBool("show", anyPackages);
			releaseToggle.GetComponent<Animator>().SetBool("show", anyPackages && !pauseToggle.isOn);
		}

		public override void Show(bool show, bool immediately = false)
		{
			base.Show(show, immediately);

			if (!show)
			{
				// Setting isOn already calls OpenMenu(false) through the listener, so the direct
				// call only matters when the toggle is already off.
				openButton.isOn = false;
				OpenMenu(false);
			}
		}


		private void OpenMenu(bool open)
		{
			menuAnimator.SetBool("open", open);
		}


		private void RaisePackageAdded(PackageSize size)
		{
			EntrySelected?.Invoke(this, new PackageSizeEventArgs(size));
		}


		private void RaisePackagesReleased(bool released)
		{
			ReleaseStateChanged?.Invoke(this, new BoolEventArgs(released));
		}


		/// <summary>
		/// Throws if it runs before Start, because packageButtons is still null.
		/// </summary>
		public void EnablePackageCreation(bool enable)
		{
			foreach (PackageButton item in packageButtons)
			{
				item.Button.interactable = enable;
			}
		}


		public bool IsPauseOn()
		{
			return pauseToggle.isOn;
		}


		/// <summary>
		/// Turns off pause and release if on.
		/// </summary>
		public void Reset()
		{
			if (pauseToggle.isOn)
			{
				// Changing isOn already triggers the listener, so Pause(false) ends up being
				// called twice; both calls request the same state.
				pauseToggle.isOn = false;
				Simulation.Instance.Pause(false);
			}

			if (releaseToggle.isOn)
			{
				// The listener has already raised the event, so ReleaseStateChanged(false) reaches
				// subscribers twice.
				releaseToggle.isOn = false;
				RaisePackagesReleased(false);
			}
		}
	}
}
