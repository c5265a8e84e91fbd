/*
 * Turns mouse and touch input into orbit and zoom commands for an OrbitCinemachine camera. Each
 * Update first stops when the pointer is over UI. It then sends a single-pointer drag to
 * m_DeltaUpRight as a per-frame screen delta, and sends mouse-wheel or two-finger pinch changes to
 * m_DistanceDelta. The previous frame's pointer position is kept so deltas can be taken, and the
 * first frame of each drag is skipped so an old position causes no jump. The static isClick and
 * isDraging flags expose the current gesture to other code.
 */
using UnityEngine;
using Cinemachine;

namespace Cinemachine.Addon.Demo
{
	public class TouchManager : MonoBehaviour {

		/// <summary>
		/// Camera that receives input; CameraManager swaps it at runtime, and orbit and zoom input
		/// is dropped while it is null.
		/// </summary>
		public OrbitCinemachine orbitCinemachine;
		public float zoomSpeed = 0.5f;
		public float zoomSpeedTouch = 0.02f;
		public float mouseSpeed = 1f;
		public float touchSpeed = 1f;
		public float dollyPathSpeed = 0.1f;

		public bool useZoomPinchInStandalone = true;
		/// <summary>
		/// When true, the next single-pointer frame is skipped. It is set again whenever the
		/// pointer is lifted, a pinch starts or a UI object takes the selection.
		/// </summary>
		bool disableFirstTouch = true;

		float speed = 1f;
		public LayerMask ignoreLayer;

		Vector2 minMaxXValues = Vector2.zero;
		public Vector2 MinMaxXValues{set{minMaxXValues = value;}}

		Vector2 minMaxYValues = Vector2.zero;
		public Vector2 MinMaxYValues{set{minMaxYValues = value;}}

		[ReadOnly]
		[SerializeField] private float deltaYZoom = 0f;
		Vector2 lastFrameMousePos;

		public bool invertPinch = false;

		bool invertRange = false;
		public bool InvertRange { set{invertRange = value;} }

		public float SetZoomPinch { set{zoomSpeed = value;} }

		float lastFramefloat = 0f;
		public float LastFramefloat { set{lastFramefloat = value;} }

		/// <summary>
		/// Static, so every TouchManager shares them. isClick is true while a mouse button or a
		/// single touch is held; isDraging is true only on frames whose horizontal movement passes
		/// the drag threshold in Update.
		/// </summary>
		public static bool isClick = false;
		public static bool isDraging = false;

		private void CheckOrbit(OrbitCinemachine orbitCineM, Vector2 delta)
		{
			// The camera's m_DeltaUpRight setter does the thresholding and accumulation; x drives
			// yaw and y drives pitch.
			orbitCineM.m_DeltaUpRight = delta;
		}

		private void CheckXPos(CinemachineFreeLook CSFreeLook, float deltaX)
		{
			if(CSFreeLook){
				if(invertRange)
				{
					if((CSFreeLook.m_XAxis.Value + deltaX < minMaxXValues.x) || (CSFreeLook.m_XAxis.Value +deltaX > minMaxXValues.y))
					{
						CSFreeLook.m_XAxis.m_InputAxisValue = deltaX;
					}
					else{CSFreeLook.m_XAxis.Value = Mathf.Clamp(CSFreeLook.m_XAxis.Value, minMaxXValues.x, minMaxXValues.y);}
				}
				else
				{
					if(CSFreeLook.m_XAxis.Value +deltaX > minMaxXValues.x && CSFreeLook.m_XAxis.Value + deltaX < minMaxXValues.y){
						CSFreeLook.m_XAxis.m_InputAxisValue = deltaX;
					}
					else{CSFreeLook.m_XAxis.Value = Mathf.Clamp(CSFreeLook.m_XAxis.Value, minMaxXValues.x, minMaxXValues.y);}
				}
			}
		}

		private void CheckScrollOrbit(OrbitCinemachine orbitCineM)
		{		
			// Writing 0 when idle has no effect, because the camera ignores zero, so a pinch delta
			// set earlier in the same frame stands.
			if(Input.mouseScrollDelta.y != 0){
				// Example: one wheel notch (y = 1) at 0.016 s per frame with zoomSpeed 0.5 gives
				// 0.008. The camera subtracts this from its distance, so scrolling up moves it
				// closer.
				deltaYZoom = Input.mouseScrollDelta.y * Time.unscaledDeltaTime * zoomSpeed;
				orbitCineM.m_DistanceDelta = deltaYZoom;
			}
			else{orbitCineM.m_DistanceDelta = 0;}
		}

		private void CheckScroll(CinemachineFreeLook CSFreeLook)
		{		
			if(Input.mouseScrollDelta.y != 0){
				deltaYZoom = (Input.mouseScrollDelta.y) * Time.unscaledDeltaTime * zoomSpeed;
				if(CSFreeLook){
					CSFreeLook.m_YAxis.m_InputAxisValue = deltaYZoom;
				}
			}
			else{
				if(CSFreeLook){
					CSFreeLook.m_YAxis.m_InputAxisValue = 0;
				}
			}
		}

		void Awake(){
			// Only x is seeded; y starts at zero and is replaced at the end of the first Update.
			lastFrameMousePos.x = Input.mousePosition.x;
		}

		/// <summary>
		/// Compares the finger spacing now with the spacing one frame earlier (position minus
		/// deltaPosition). Example: spacing grows from 100 to 120 px, giving -20; times 0.02 s and
		/// zoomSpeedTouch 0.02 that is -0.008, which adds 0.008 to the camera distance unless
		/// invertPinch flips the sign.
		/// </summary>
		void PinchZoom(){
			if (Input.touches != null && Input.touches.Length > 1) {
				// Arms the first-touch skip, so that when one finger lifts, the pointer's jump to
				// the remaining finger is not read as a drag.
				disableFirstTouch = true;
				Touch touchZero = Input.GetTouch (0);
				Touch touchOne = Input.GetTouch (1);

				Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
				Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

				float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
				float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

				deltaYZoom = prevTouchDeltaMag - touchDeltaMag;
				deltaYZoom *= Time.unscaledDeltaTime * zoomSpeedTouch;

				if (invertPinch)
				{
					deltaYZoom = -deltaYZoom;
				}

				if(orbitCinemachine != null){
					orbitCinemachine.m_DistanceDelta = deltaYZoom;
				}
			}
		}

		private void Update()
		{
			// Input over UI is ignored for the whole frame, including the position bookkeeping at
			// the end.
			if (TelvaVo.Interaction.IsTouchOverUI() || TelvaVo.Interaction.IsMouseOverUI()){
				return;
			}
			
			isDraging = false;

			if(Input.GetMouseButton(0) || Input.touchCount == 1)
			{
				isClick = true;
				// A nonzero touch count means the drag is a touch, otherwise it is the mouse;
				// Input.mousePosition is read in both cases.
				speed = Input.touchCount > 0 ? touchSpeed : mouseSpeed;
				// Orbits only when no UI object is selected or the selected object's layer is in
				// ignoreLayer; the mask test shifts 1 by the layer index.
				if(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == null || (ignoreLayer &(1 << UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.layer)) != 0)
				{
					if(disableFirstTouch){ disableFirstTouch = false;}
					else{
						if(orbitCinemachine != null){
							// Screen delta since last frame with y negated, scaled by speed and by
							// unscaled time, so orbiting keeps working when the time scale is
							// zero.
							CheckOrbit(orbitCinemachine, new Vector2(Input.mousePosition.x - lastFrameMousePos.x, -(Input.mousePosition.y - lastFrameMousePos.y)) * speed * Time.unscaledDeltaTime);

							// Example: 10 px of horizontal motion at 0.016 s gives 0.16, which is
							// over 0.1, so the frame counts as a drag; vertical motion is not
							// checked.
							if(Mathf.Abs((Input.mousePosition.x - lastFrameMousePos.x)) * Time.deltaTime > 0.1f)
							{
								isDraging = true;
							}
						}
					}
				}
				else{
					disableFirstTouch = true;
				}
			}
			else if(Input.touchCount == 2 && !useZoomPinchInStandalone){
				PinchZoom();
			}
			else{
				disableFirstTouch = true;
				isClick = false;
			}

			if(orbitCinemachine != null)
			{
				// With this flag set, pinch runs here, once a frame, and the two-touch branch above
				// leaves it out.
				if(useZoomPinchInStandalone) { PinchZoom(); }
				CheckScrollOrbit(orbitCinemachine);
			}

			// Stored after all branches, so the next frame's drag delta is measured from this
			// frame's pointer.
			lastFrameMousePos = Input.mousePosition;
		}
	}
}
