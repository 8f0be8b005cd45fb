/*
 * OxyPlot tracker manipulator that does not snap to the nearest point and is not limited to data
 * points, so the tracker follows the pointer freely.
 */
using OxyPlot;
using OxyPlot.Series;

public class NonSnappingTrackerManipulator : OxyPlot.TrackerManipulator
{
    public NonSnappingTrackerManipulator(IPlotView PlotView) : base(PlotView)
    {
        this.Snap = false;
        this.PointsOnly = false;
    }
}
