/*
 * Fits an ordinary least-squares line to a sample series, with secondary values as x and primary
 * values as y, and turns the fit into an axis range whose minimum is the series' base value.
 */
using System.Collections.Generic;
using System.Linq;

using BrisaVo.SDK.Models;


namespace BrisaVo.SDK
{
internal sealed class LinearRegression
{
	public LinearRegression()
	{
	}

	public AxisRange FitModel(SampleSeries series)
	{
		double meanX = series.GetSecondaryValues().Average(d => d);
		double meanSquareX = series.GetSecondaryValues().Average(d => d * d);
		// For x = 1, 2, 3 and y = 2, 4, 6: mean x is 2, mean x squared is 14/3, mean xy is 28/3
		// and mean y is 4, so the slope is (28/3 - 8) / (14/3 - 4) = 2 and the intercept is 4 - 2
		// * 2 = 0.
		double slope = GetSlope(series.GetPrimaryValues(), series.GetSecondaryValues(), meanX, meanSquareX);
		double intercept = GetIntercept(series.GetPrimaryValues(), slope, meanX);

		AxisRange range = new AxisRange();

		range.SetMinValue(series.GetBaseValue());
		range.SetMaxValue(slope/intercept);

		AxisRange result = range;

		return result;
	}

	private double GetSlope(List<double> yValues, List<double> xValues, double meanX, double meanSquareX)
	{
		// Pairs values by position, so x needs at least as many values as y. Empty lists make
		// Average throw, and identical x values give a zero denominator and an infinite or NaN
		// slope.
		double meanProduct = yValues.Select((d, i) => d * xValues[i]).Average();
		double productOfMeans = meanX * yValues.Average();
		double slope = (meanProduct - productOfMeans)/(meanSquareX - meanX*meanX);
		double result = slope;

		return result;
	}

	private double GetIntercept(List<double> yValues, double slope, double meanX)
	{
		double intercept = yValues.Average() - slope * meanX;
		double result = intercept;

		return result;
	}

}

}
