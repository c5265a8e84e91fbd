/*
 * Exposes the sibling Button and InfoPanelContext, which RequireComponent guarantees, cached in
 * Awake so a menu can wire clicks to the context's data.
 */
using UnityEngine;
using UnityEngine.UI;


namespace TelvaVo.WelvoNia.G20.UI
{
	[RequireComponent(typeof(Button))]
	[RequireComponent(typeof(InfoPanelContext))]
	public class InfoPanelButton : MonoBehaviour
	{
		public InfoPanelContext Context { get; private set; }
		public Button Button { get; private set; }


		private void Awake()
		{
			Context = GetComponent<InfoPanelContext>();
			Button = GetComponent<Button>();
		}
	}
}
