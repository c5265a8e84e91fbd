/*
 * Holds an InfoPanelData and raises ContextChanged whenever Data is assigned through the property,
 * even with the same value.
 */
using System;
using UnityEngine;


namespace TelvaVo.WelvoNia.G20.UI
{
	public class InfoPanelContext : MonoBehaviour
	{
		[SerializeField]
		private InfoPanelData data;

		public InfoPanelData Data
		{
			get
			{
				return data;
			}

			set
			{
				data = value;
				ContextChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public event EventHandler ContextChanged;
	}
}
