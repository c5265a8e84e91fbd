/*
 * Panel that keys a localized title and description from an InfoPanelData and opens; its close and
 * background buttons hide it again.
 */
using SVG.Plugins.LanguageManager.Behaviour;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaVo.WelvoNia.G20.UI
{
	public class InfoPanel : GuiPanel
	{
		[Header("Text content")]
		[SerializeField]
		private LocalizeTmpText title;
		[SerializeField]
		private LocalizeTmpText description;

		[Header("Controls")]
		[SerializeField]
		protected Button closeButton;
		[SerializeField]
		protected Button backgroundCloseButton;


		private InfoPanelData currentData;


		protected override void Start()
		{
			base.Start();

			// closeButton has no null check and must be assigned; the background button is
			// optional.
			closeButton.onClick.AddListener(() => { Show(false); });
			if (backgroundCloseButton)
				backgroundCloseButton.onClick.AddListener(() => { Show(false); });
		}


		public virtual void Show(InfoPanelData data, bool immediately = false)
		{
			SetData(data);
			Show(true, immediately);
		}


		protected virtual void SetData(InfoPanelData data)
		{
			// Reference comparison: passing the same data object again skips re-keying the texts
			// and only reopens the panel.
			if (currentData != data)
			{
				currentData = data;

				title.SetKey(data.title);
				description.SetKey(data.description);
			}
		}
	}
}
