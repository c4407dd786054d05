/*
 * Builds a creep map by running the input frames through the creep calculator and picking the
 * calibrated frame nearest the configured ideal time. It then stores one linear interpolator per
 * cell of that frame in a grid. Each interpolator is fitted across all calibrated frames at the
 * same cell, and the chosen frame sets the grid's size.
 */
using System.Collections.Generic;
using System.Linq;

using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Configs;
using BrisaVo.SDK.Models;


namespace BrisaVo.SDK
{
using System.Collections.Generic;
using System.Linq;

using Models;
using Tools;

internal sealed class CreepMapBuilder : CreepCalculatorBase
{
	private readonly CreepCalculator creepCalculator;
	private readonly NearestFrameSelector frameSelector;

	public CreepMapBuilder()
	{
		creepCalculator = new CreepCalculator();
		frameSelector = new NearestFrameSelector();
	}

	public CreepMap BuildCreepMap(IList<ICalibrationFrame> frames, CreepConfig config)
	{
		var calibratedFrames = creepCalculator.abz(frames, config);
		var nearestFrame = frameSelector.SelectNearest(calibratedFrames, config.IdealTimeInSeconds);
		var frameData = nearestFrame.GetFrameData();
		var grid = new ItemGrid();
		var size = nearestFrame.GetSize();

		for (int x = 0; x < size.Width; x++)
		{
			for (int y = 0; y < size.Height; y++)
			{
				// Cells are stored row by row, so at width 32 the cell x = 3, y = 2 is index 2 *
				// 32 + 3 = 67.
				var index = y * size.Width + x;
				var value = frameData[index];
				var interpolator = CreateInterpolator(calibratedFrames, value, index);

				grid.SetItem(x, y, interpolator);
			}
		}

		CreepMap map = grid;

		return map;
	}

	private LinearInterpolator CreateInterpolator(IEnumerable<CalibrationFrameWrapper> frames, double value, int index)
	{
		if (value.IsApproximatelyEqual(0, 1e-9))
		{
			value = 1;
		}

		// Each calibrated frame gives one point, in frame order: its own value at this cell as the
		// key and aey() as the value.
		var points = frames.Select(d => new KeyValuePair<double, double>(d.aew()[index], d.aey())).ToList();
		var interpolator = new LinearInterpolator(points);

		return interpolator;
	}
}

}
