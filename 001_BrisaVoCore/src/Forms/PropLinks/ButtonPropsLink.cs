/*
 * Wraps a Button so that callers set a plain Action for clicks and toggle Enabled. The constructor
 * subscribes to Click once, and each click calls whatever OnClick holds at that moment, or nothing
 * when it is null.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace BrisaVo.Core.Forms.PropLinks
{
	public class ButtonPropsLink
	{
		private readonly Button button;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Action onClick;

		public Action OnClick
		{
			get
			{
				return onClick;
			}
			set
			{
				onClick = value;
			}
		}

		public bool Enabled
		{
			get
			{
				return button.Enabled;
			}
			set
			{
				button.Enabled = value;
			}
		}

		/// <summary>
		/// Buttons are enabled unless the two-argument constructor says otherwise.
		/// </summary>
		public ButtonPropsLink(Button control)
			: this(control, enabled: true)
		{
		}

		public ButtonPropsLink(Button control, bool enabled)
		{
			button = control;
			button.Click += new System.EventHandler(Button_Click);
			Enabled = enabled;
		}

		private void Button_Click(object sender, EventArgs args)
		{
			OnClick?.Invoke();
		}
	}
}
