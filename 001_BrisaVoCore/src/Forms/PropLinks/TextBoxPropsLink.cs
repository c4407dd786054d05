/*
 * Wraps a TextBox as readable Text plus Update. Update assigns only when the value differs, so the
 * same text is never written twice. The box is emptied on construction.
 */
using System.Windows.Forms;

namespace BrisaVo.Core.Forms.PropLinks
{
	public class TextBoxPropsLink
	{
		private readonly TextBox textBox;

		public string Text
		{
			get
			{
				return textBox.Text;
			}
		}

		public TextBoxPropsLink(TextBox control)
		{
			textBox = control;
			Update(string.Empty);
		}

		public void Update(string value)
		{
			bool unchanged = object.Equals(Text, value);
			if (unchanged)
			{
			}
			else
			{
				textBox.Text = value;
			}
		}
	}
}
