/*
 * Virtual camera that orbits its follow target at an adjustable distance. Input code writes angle
 * deltas to m_DeltaUpRight and zoom deltas to m_DistanceDelta, which build up into a target angle
 * pair and a clamped distance. Each LateUpdate eases the follow transform's local rotation toward
 * those angles, then places the camera behind the follow target along its backward axis and aims
 * it at the look-at target.
 */
using UnityEngine;
using Cinemachine;


namespace Cinemachine.Addon
{
	[ExecuteInEditMode]
	[DisallowMultipleComponent]
	[AddComponentMenu("Cinemachine/OrbitCinemachine")]

	public class OrbitCinemachine: CinemachineVirtualCamera
	{
		[Header("---- Orbit Functionality ----")]
		public float offsetAngle = 0.05f; //Threshold, at least rounded 2 decimals
		public float lerpSpeed = 2f; //Orbit speed

		public bool lerpDistance;

		[Tooltip("If you dont want a 360° Orbit you can set Min/Max Angles")]
		[Header("Boundaries")]
		public bool enableBoundaries;
		public Vector2 minMaxEulerX, minMaxEulerY;

		public float startDistance;
		public Vector2 minMaxDistance;

		/// <summary>
		/// Accumulated target angles: x becomes the follow transform's local yaw (euler y) and y
		/// becomes its pitch (euler x).
		/// </summary>
		Vector2 currentAngle;
		Vector3 startValueLocalPos, startValueLocalRot;

		Vector2 deltaUpRight;
		public Vector2 m_DeltaUpRight
		{
			get { return deltaUpRight; }
			set
			{
				// A component changes only when the new value differs from the stored one by more
				// than offsetAngle, and then the stored value, not the new one, is added to the
				// angle. Example: stored 0, value 2 adds 0 and stores 2; a later value 0 adds 2;
				// repeating 2 adds nothing.
				if(deltaUpRight.x != value.x && Mathf.Abs((deltaUpRight.x -value.x)) > offsetAngle)
				{
					if(enableBoundaries){
						currentAngle.x = Mathf.Clamp(currentAngle.x+deltaUpRight.x, minMaxEulerX.x, minMaxEulerX.y);
					}
					else{currentAngle.x = currentAngle.x+deltaUpRight.x;}
					deltaUpRight.x = value.x;
				}
				if(deltaUpRight.y != value.y && Mathf.Abs((deltaUpRight.y -value.y)) > offsetAngle)
				{
					if(enableBoundaries){
						currentAngle.y = Mathf.Clamp(currentAngle.y+deltaUpRight.y, minMaxEulerY.x, minMaxEulerY.y);
					}
					else{currentAngle.y = currentAngle.y+deltaUpRight.y;}
					deltaUpRight.y = value.y;
				}
			}
		}

		float distance;
		public float m_DistanceDelta
		{
			get { return distance; }
			set
			{
				if(value != 0){
					// Positive deltas shrink the distance and negative ones grow it, always within
					// minMaxDistance; zero is ignored.
					distance = Mathf.Clamp(distance -value, minMaxDistance.x, minMaxDistance.y);
				}
			}
		}
			
		protected virtual void Awake ()
		{
			if(m_Follow != null)
			{
				startValueLocalPos = m_Follow.localPosition;
				startValueLocalRot = m_Follow.localEulerAngles;

				distance = Mathf.Clamp(startDistance, minMaxDistance.x,minMaxDistance.y);

				transform.position = (m_Follow.forward*-distance) + m_Follow.position;
				transform.LookAt(m_LookAt);
			}
				
		}

		protected void LateUpdate ()
		{
			if(m_Follow != null)
			{
				Vector3 tmpAngle = m_Follow.localEulerAngles;

				// LerpAngle goes the short way round 360 degrees, and the time-based factor makes
				// this an ease toward the target rather than a snap.
				tmpAngle.x = Mathf.LerpAngle(m_Follow.localEulerAngles.x, currentAngle.y, Time.unscaledDeltaTime * lerpSpeed);
				tmpAngle.y = Mathf.LerpAngle(m_Follow.localEulerAngles.y, currentAngle.x, Time.unscaledDeltaTime * lerpSpeed);

				m_Follow.localEulerAngles = tmpAngle;

				if(lerpDistance){
					transform.position = Vector3.Lerp(transform.position,(m_Follow.forward * -distance) + m_Follow.position,Time.unscaledDeltaTime * lerpSpeed);
				}
				else{
					transform.position = (m_Follow.forward * -distance) + m_Follow.position;
				}
				transform.LookAt(m_LookAt);
			}
		}
	}
}
