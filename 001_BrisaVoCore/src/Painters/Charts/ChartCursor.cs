/*
 * Draws a dark orange vertical line on the ZedGraph pane at the session time of the frame
 * currently being viewed. The line runs from the Y axis scale's minimum to its maximum as they
 * stand when Draw runs, and it is added to the pane's graph object list.
 */
using System.Drawing;
using BrisaVo.Core.Formula.Data;
using ZedGraph;


namespace BrisaVo.Core.Painters.Charts
{
    public class ChartCursor
    {
        private readonly GraphPane _pane;


        public ChartCursor(GraphPane pane)
        {
            _pane = pane;
        }


        public void Draw(ChartRange range, IFormulaFrame[] items)
        {
            var scale = _pane.YAxis.Scale;
            var x = GetStep(range, items);
            var line = new LineObj(x, scale.Min, x, scale.Max);

            line.Line.Color = Color.DarkOrange;

            _pane.GraphObjList.Add(line);
        }


        private double GetStep(ChartRange range, IFormulaFrame[] items)
        {
            if (range.FrameRange.IsEmpty || items.Length == 0)
                return 0;

            // The current frame number is converted to an index into items, which start at the
            // range's first frame. For example, From 100 and CurrentFrameNo 105 give index 5. An
            // index past the end is clamped to the last item, and an empty range or an empty array
            // puts the line at x = 0.
            var frameNo = range.CurrentFrameNo - range.FrameRange.From;

            if (frameNo >= items.Length)
                frameNo = items.Length - 1;

            return items[frameNo].SessionTime;
        }
    }
}
