/*
 * Sets each listed GameObject active or inactive once, either on Awake or earlier through an
 * explicit Initialize call. The flag prevents a second pass.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using TelvaVo.WelvoNia;

namespace TelvaVo{
	[Serializable]
	public class GameObjectState
	{
		public GameObject gameObject;
		public bool isInitialiallyActive = true;
	}

	public class SceneStateInitializer : MonoBehaviour 
	{
		public GameObjectState[] objectStates;

		private bool hasBeenInitialized = false;

		private void Awake() 
		{
			if(!hasBeenInitialized) Initialize();
		}

		public void Initialize() 
		{
			if(!hasBeenInitialized)
			{
				foreach (var item in objectStates) 
				{
					// Entries with no object assigned are skipped.
					if (item.gameObject) 
					{
						item.gameObject.SetActive(item.isInitialiallyActive);
					}
				}
				hasBeenInitialized = true;
			}
		}
	}
}
