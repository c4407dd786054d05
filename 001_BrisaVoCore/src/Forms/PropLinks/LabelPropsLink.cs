/*
 * Wraps a Label for text and visibility updates. Labels start visible unless the two-argument
 * constructor says otherwise, and the two-argument Update sets text and visibility together.
 */
using System.Windows.Forms;

namespace BrisaVo.Core.Forms.PropLinks
{
	public class LabelPropsLink
	{
		private readonly Label label;

		public bool Visible
		{
			get
			{
				return label.Visible;
			}
			set
			{
				label.Visible = value;
			}
		}

		public LabelPropsLink(Label control)
			: this(control, visible: true)
		{
			label = control;
		}

		public LabelPropsLink(Label control, bool visible)
		{
			label = control;
			Visible = visible;
		}

		public void Update(string text)
		{
			label.Text = text;
		}

		public void Update(string text, bool visible)
		{
			label.Text = text;
			Visible = visible;
		}
	}
}
