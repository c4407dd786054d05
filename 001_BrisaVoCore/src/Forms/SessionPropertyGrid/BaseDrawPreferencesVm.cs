/*
 * Base view model for drawing preferences in a property grid. It copies the cell aspect ratio from
 * a DrawPreferences object in its constructor and writes it back in FillModel, which subclasses
 * can extend.
 */
using System.ComponentModel;
using BrisaVo.Core.Visualization;

namespace BrisaVo.Core.Forms.SessionPropertyGrid
{
	internal abstract class BaseDrawPreferencesVm : BasePropertyGridVm
	{
		private double aspectX;

		private double aspectY;

		[Description("[Aspect X : Aspect Y] is a cell width to height ratio")]
		[Category("Device data")]
		[Browsable(true)]
		[DisplayName("Aspect X")]
		public double AspectX
		{
			get
			{
				double value = aspectX;
				return value;
			}
			set
			{
				// Zero, negative and NaN values are ignored and the old value is kept. In the
				// constructor, a model value that is not positive leaves the field at 0.
				bool isPositive = value > 0.0;
				if (isPositive)
				{
					aspectX = value;
				}
			}
		}

		[Description("[Aspect X : Aspect Y] is a cell width to height ratio")]
		[Category("Device data")]
		[Browsable(true)]
		[DisplayName("Aspect Y")]
		public double AspectY
		{
			get
			{
				double value = aspectY;
				return value;
			}
			set
			{
				bool isPositive = value > 0.0;
				if (isPositive)
				{
					aspectY = value;
				}
			}
		}

		protected BaseDrawPreferencesVm(DrawPreferences preferences)
		{
			AspectX = preferences.AspectX;
			AspectY = preferences.AspectY;
		}

		protected virtual void FillModel(DrawPreferences preferences)
		{
			preferences.AspectX = AspectX;
			preferences.AspectY = AspectY;
		}
	}
}
