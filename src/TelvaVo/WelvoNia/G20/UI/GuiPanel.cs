/*
 * Base panel shown or hidden through an Animator "show" bool, or by toggling its GameObject when
 * no Animator exists; it records IsShown and raises Opened or Closed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TelvaVo.WelvoNia.G20.UI
{
	public class GuiPanel : MonoBehaviour
	{
		[SerializeField]
		protected Animator animator;

		public event EventHandler Opened;
		public event EventHandler Closed;

		public bool IsShown { get; protected set; }


		protected virtual void Start()
		{
			if (!animator)
				animator = GetComponent<Animator>();
		}


		public virtual void Show(bool show, bool immediately = false)
		{
			if (animator)
			{
				animator.SetBool("show", show);

				if (immediately)
				{
					animator.CrossFade(show ? "Shown" : "Hidden", 0);
				}
			}
			else
			{
				gameObject.SetActive(show);
			}

			// The events fire on every call, even when the panel was already in the requested
			// state.
			IsShown = show;

			if (show)
				RaiseOpened();
			else
				RaiseClosed();
		}


		protected void RaiseOpened()
		{
			Opened?.Invoke(this, EventArgs.Empty);
		}


		protected void RaiseClosed()
		{
			Closed?.Invoke(this, EventArgs.Empty);
		}
	}
}
