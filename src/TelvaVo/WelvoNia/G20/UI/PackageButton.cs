/*
 * Exposes a serialized PackageSize together with the Button on the same GameObject, which
 * Initialize fetches.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelvaVo.WelvoNia.G20.UI
{
	public class PackageButton : MonoBehaviour
	{
		[SerializeField]
		private PackageSize packageSize;

		private Button button;
		private bool initialized;


		public PackageSize PackageSize
		{
			get
			{
				return packageSize;
			}
		}

		public Button Button
		{
			get
			{
				return button;
			}
		}

		public bool Initialized
		{
			get
			{
				return initialized;
			}
		}

		// Start is called before the first frame update
		void Start()
		{
			Initialize();
		}


		/// <summary>
		/// Button stays null until Initialize runs, either from Start or from a caller that needs
		/// it earlier.
		/// </summary>
		public void Initialize()
		{
			if (!initialized)
			{
				button = GetComponent<Button>();
			}
		}
	}
}
