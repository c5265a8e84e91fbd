using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace TelvaVo.WelvoNia.G20.UI
{
	[RequireComponent(typeof(VideoPlayer))]
	public class VideoPanel : GuiPanel
	{
		[SerializeField]
		private VideoPlayer player;
		[SerializeField]
		private Animator controlsAnimator;

		[Tooltip("The video texture will be disabled on show and enabled on video started, " + 
			"assuming there is an underlying image, representing the video's first frame or play background.")]
		[SerializeField]
		private GameObject videoTexture;

		[Tooltip("On: Plays/pauses the video on hit. Off: Only activated the controls on hit.")]
		[SerializeField]
		private bool togglePlayOnBackgroundPress;

		[Tooltip("On: Starts the video on hit if the video has not yet started.")]
		[SerializeField]
		private bool startVideoOnBackgroundPress;

		[Tooltip("Deactivates controls after timeout if no interaction occured.")]
		[SerializeField]
		private float controlsTimeoutDuration;

		[Tooltip("Delays raising the video ended event.")]
		[SerializeField]
		private float videoEndedDelay;

		[SerializeField]
		private bool autoPlayOnEnable;

		[Header("Controls")]
		[SerializeField]
		private Toggle playToggle;

		[SerializeField]
		private Button backgroundButton;

		[SerializeField]
		private Button skipButton;

		[Tooltip("Only used to display the remaining duration of the video. Should not be interactable.")]
		[SerializeField]
		private Slider progressBar;

		[Tooltip("Enables scrubbing, used for user interaction.")]
		[SerializeField]
		private Slider interactiveSlider;

		public event EventHandler VideoStarted;
		public event EventHandler VideoPaused;
		public event EventHandler VideoEnded;
		public event EventHandler ControlsOpened;
		public event EventHandler ControlsClosed;

		private bool hasVideoStarted;
		private bool isDisplayingControls;
		private bool canControlsTimeout;
		private bool waitingForTimeout;
		private float remainingCountdown;

		private IEnumerator delayedVideoEndedCoroutine;

		private ulong currentClipFrameCount;


		public bool IsPlaying { get; private set; }


		protected override void Start()
		{
			base.Start();

			if (!player)
				player = GetComponent<VideoPlayer>();

			if (!playToggle)
				playToggle = GetComponentInChildren<Toggle>();

			if (playToggle)
				playToggle.onValueChanged.AddListener(OnPlayToggled);

			if (backgroundButton)
				backgroundButton.onClick.AddListener(OnBackgroundPressed);

			if (skipButton)
				skipButton.onClick.AddListener(OnSkipButtonPressed);

			if (interactiveSlider)
				interactiveSlider.onValueChanged.AddListener(OnSliderValueChanged);
			
			if (progressBar)
				progressBar.interactable = false;

			// A timeout of zero or less turns off automatic hiding of the controls.
			canControlsTimeout = controlsTimeoutDuration > 0;

			// Frame count is known only after preparation; until then it is 0, and every frame
			// position computed from it is 0.
			if (player.clip != null)
				player.Prepare();

			videoTexture.SetActive(false);

			// Set frame amount after video preparation
			player.prepareCompleted += source =>
			{
				currentClipFrameCount = source.frameCount;

				// If the video has already started, set the position
				if (hasVideoStarted)
					source.frame = (long)(progressBar.value * currentClipFrameCount);
			};
		}


		void Update()
		{
			// The progress bar is updated only while the controls are visible, so it can lag
			// behind playback while they are hidden.
			if (hasVideoStarted && IsShown && isDisplayingControls)
			{
				// canStep is checked so progress is not read from a player that cannot step
				// through frames. A frame count of 0 gives an invalid value here.
				if (IsPlaying && player.canStep)
					progressBar.value = player.frame / (float)currentClipFrameCount;

				if (waitingForTimeout)
				{
					remainingCountdown -= Time.deltaTime;

					// Close controls on timeout
					if (remainingCountdown <= 0)
					{
						waitingForTimeout = false;

						ShowControls(false);
					}
				}
			}
		}


		public override void Show(bool show, bool immediately = false)
		{
			base.Show(show, immediately);

			// With autoplay the controls stay hidden, since the video starts straight away.
			ShowControls(show && !autoPlayOnEnable);

			if (show is false)
			{
				// Hiding rewinds and clears the started state, so the next Show starts the video
				// from the beginning.
				player.Stop();
				progressBar.value = 0;
				// Setting the toggle to off calls OnPlayToggled(false), which pauses the video and
				// raises VideoPaused.
				playToggle.isOn = false;
				hasVideoStarted = false;

				return;
			}

			if (autoPlayOnEnable is true)
			{
				// ControlsClosed is raised even when the controls were already hidden, so
				// listeners always see a consistent state on autoplay.
				RaiseEvent(ControlsClosed);

				// The toggle is set without its listener, so OnPlayToggled(true) below starts
				// playback once.
				playToggle.SetIsOnWithoutNotify(true);
				videoTexture.SetActive(true);
				OnPlayToggled(true);
			}
			else
			{
				videoTexture.SetActive(false);
			}
		}


		/// <summary>
		/// Reacts to the background button. Either toggles the video play state,
		/// starts the video or shows the controls.
		/// </summary>
		private void OnBackgroundPressed()
		{
			if (togglePlayOnBackgroundPress ||
				(startVideoOnBackgroundPress && !hasVideoStarted))
			{
				// The player is driven first and the toggle is synced afterwards, without its
				// callback, so the action is not repeated.
				OnPlayToggled(!IsPlaying);

				UpdatePlayToggleVisualState();
			}
			else
			{
				// The controls only open here; the timeout starts only if the controls were
				// hidden, and the timer is not reset when they are already showing.
				ShowControls(true, canControlsTimeout);
			}
		}


		private void UpdatePlayToggleVisualState()
		{
			if (playToggle.isOn != IsPlaying)
			{
				playToggle.SetIsOnWithoutNotify(IsPlaying);
			}
		}


		private void OnPlayToggled(bool on)
		{
			// Start video or resume
			if (on)
			{
				hasVideoStarted = true;
				videoTexture.SetActive(true);

				// Set video position, to avoid a possibly pending loop frame bug
				if (player.frame == (long)currentClipFrameCount)
					player.frame = 0;

				PlayVideo();

				// Resuming cancels any pending ended event so that a restarted video does not
				// report that it has ended.
				if (delayedVideoEndedCoroutine != null)
					StopCoroutine(delayedVideoEndedCoroutine);
			}
			else
			{
				PauseVideo();
			}
		}


		private void OnSliderValueChanged(float value)
		{
			// Scrubbing pauses playback. The toggle sync then calls PauseVideo, which shows the
			// controls and raises VideoPaused.
			if (player.isPlaying)
			{
				player.Pause();
				playToggle.isOn = false;
			}

			// Each scrub step restarts the hide timer, because the countdown was stopped by
			// PauseVideo.
			if (isDisplayingControls && canControlsTimeout)
				StartTimeout();

			progressBar.value = value;

			// Update the player as well, so scrubbing is supported.
			player.frame = (long)(value * currentClipFrameCount);

			if (delayedVideoEndedCoroutine != null)
				StopCoroutine(delayedVideoEndedCoroutine);
		}


		private void OnSkipButtonPressed()
		{
			// Skipping stops playback and any pending ended event, and raises VideoEnded at once.
			player.Stop();
			playToggle.isOn = false;

			if (delayedVideoEndedCoroutine != null)
				StopCoroutine(delayedVideoEndedCoroutine);

			RaiseEvent(VideoEnded);
		}


		private void OnVideoLoopPointReached(VideoPlayer source)
		{
			// Only react when the end of the clip is reached
			if (player.frame == (long)currentClipFrameCount)
			{
				// The handler unsubscribes so one play raises one ended event; PlayVideo
				// subscribes it again.
				player.loopPointReached -= OnVideoLoopPointReached;

				// Turning off the toggle pauses the video through OnPlayToggled and shows the
				// controls at the end.
				playToggle.isOn = false;

				// Wait for delay before raising event, if set
				if (videoEndedDelay > 0)
				{
					delayedVideoEndedCoroutine = SendVideoEndedEventAfterDelay();
					StartCoroutine(delayedVideoEndedCoroutine);
				}
				else
					RaiseEvent(VideoEnded);
			}
		}


		private void StopTimeout()
		{
			waitingForTimeout = false;
		}


		private void StartTimeout()
		{
			remainingCountdown = controlsTimeoutDuration;
			waitingForTimeout = true;
		}


		private void ShowControls(bool show, bool startTimeout = false)
		{
			// Repeated calls with the same value do nothing, so open and close events are never
			// raised twice.
			if (isDisplayingControls != show)
			{
				isDisplayingControls = show;

				controlsAnimator.SetBool("show", isDisplayingControls);

				if (isDisplayingControls)
				{
					RaiseEvent(ControlsOpened);

					// Only restart the timeout for opened controls
					if (startTimeout)
						StartTimeout();
				}
				else
				{
					RaiseEvent(ControlsClosed);

					StopTimeout();
				}
			}
		}


		/// <summary>
		/// Every play subscribes loopPointReached once, and PauseVideo removes that subscription.
		/// Calls that are not paired add duplicate handlers.
		/// </summary>
		private void PlayVideo()
		{
			IsPlaying = true;
			player.Play();
			player.loopPointReached += OnVideoLoopPointReached;

			// Playback hides the controls. While they are hidden, the Update timer and the
			// progress bar do not run.
			ShowControls(false);

			RaiseEvent(VideoStarted);
		}


		private void PauseVideo()
		{
			IsPlaying = false;
			player.Pause();
			player.loopPointReached -= OnVideoLoopPointReached;

			// A paused video on a shown panel keeps its controls open until the user acts, with no
			// timeout; on a hidden one they stay closed.
			ShowControls(IsShown);
			StopTimeout();

			RaiseEvent(VideoPaused);
		}


		private IEnumerator SendVideoEndedEventAfterDelay()
		{
			yield return new WaitForSeconds(videoEndedDelay);

			RaiseEvent(VideoEnded);

			// The reference is cleared so a later resume does not try to stop a coroutine that has
			// already finished.
			delayedVideoEndedCoroutine = null;
		}


		private void RaiseEvent(EventHandler eventHandler)
		{
			eventHandler?.Invoke(this, EventArgs.Empty);
		}
	}
}
