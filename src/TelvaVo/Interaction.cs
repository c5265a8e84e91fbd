/*
 * Static helpers that ask the current EventSystem whether a pointer is over UI;
 * EventSystem.current must be set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using TelvaVo.WelvoNia;

namespace TelvaVo
{
	public static class Interaction
	{
		public static bool IsPointerOverUI(int pointerId)
		{
			return EventSystem.current.IsPointerOverGameObject(pointerId);
		}

		public static bool IsMouseOverUI()
		{
			return EventSystem.current.IsPointerOverGameObject();
		}

		/// <summary>
		/// Checks only the first touch, and only in its Began phase; later phases return false.
		/// </summary>
		public static bool IsTouchOverUI()
		{
			if (Input.touchCount > 0)
			{
				var touch = Input.GetTouch(0);
				if(touch.phase == TouchPhase.Began)
				{
					return IsPointerOverUI(touch.fingerId);
				}
			}
			return false;
		}
	}
}
