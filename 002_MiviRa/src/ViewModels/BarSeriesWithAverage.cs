/*
 * OxyPlot BarSeries subclass that draws its own bars so that tiny positive values stay visible,
 * and can overlay a dashed average line with a boxed label. The owner sets Average,
 * IsAverageVisible and ResourceLoader before rendering. The label format is fetched through
 * ResourceLoader under "AverageFormat". GetNearestPoint maps the pointer to an item by rounding
 * the inverse-transformed Y coordinate to an index.
 */
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MiviRa
{
    public class BarSeriesWithAverage : BarSeries
    {
        /// <summary>
        /// Minimum drawn bar size, as a divisor of the tallest bar's screen height.
        /// </summary>
        private const int RectInflationModifier = 100;

        public int Average
        {
            get;
            set;
        }

        public bool IsAverageVisible
        {
            get;
            set;
        }

        public IStringResolver ResourceLoader
        {
            get;
            set;
        }

        public override void Render(IRenderContext rc)
        {
            // Rectangles are rebuilt on every render so that hit-testing uses the current
            // geometry.
            this.ActualBarRectangles = new List<OxyRect>();

            if (this.ValidItems.Count == 0)
            {
                return;
            }

            var actualBarWidth = this.GetActualBarWidth();
            var maximumValue = this.ValidItems.Max(item => item.Value);
            // A bar reaching the largest value. Its height is the scale for the minimum-size rule
            // below.
            OxyRect prototypeBarRectangle =
                new OxyRect(this.Transform(0, 0), this.Transform(maximumValue, 0 + actualBarWidth));

            for (var i = 0; i < this.ValidItems.Count; i++)
            {
                var item = this.ValidItems[i];
                var categoryIndex = this.GetCategoryIndex(
                    this.ValidItems[i], i);
                var value = item.Value;
                // Stacking uses the bar manager's running base values, and unstacked bars start at
                // BaseValue.
                var stackIndex = this.IsStacked ? this.Manager.GetStackIndex(this.StackGroup) : 0;
                var baseValue = this.IsStacked ? this.Manager.GetCurrentBaseValue(stackIndex, categoryIndex, value < 0) : double.NaN;
                if (double.IsNaN(baseValue))
                {
                    baseValue = this.BaseValue;
                }

                var currentValue = this.IsStacked ? baseValue + value : value;
                if (this.IsStacked)
                {
                    this.Manager.SetCurrentBaseValue(stackIndex, categoryIndex, value < 0, currentValue);
                }
                // Centres the bar on its category: the index minus half a unit, plus the manager's
                // offset for this category.
                var categoryValue = categoryIndex - 0.5 + this.Manager.GetCurrentBarOffset(categoryIndex);

                var rectangle = new OxyRect(
                    this.Transform(baseValue, categoryValue),
                    this.Transform(currentValue, categoryValue + actualBarWidth));
                // Example: a prototype height of 300 px gives a threshold of 3. A positive bar
                // only 1 px high is grown by 3 px at top and bottom. Zero and negative values are
                // never grown.
                if (item.Value > 0
                    && rectangle.Height < prototypeBarRectangle.Height / RectInflationModifier)
                {
                    rectangle = rectangle.Inflate(0, prototypeBarRectangle.Height / RectInflationModifier);
                }

                this.ActualBarRectangles.Add(rectangle);

                this.RenderItem(rc, currentValue, categoryValue, actualBarWidth, item, rectangle);
            }

            if (this.IsAverageVisible)
            {
                // The line's position comes from the value axis, and it spans the full plot area
                // width.
                var yScreenTransformedValue = this.Transform(new DataPoint(Average, 0)).Y;

                OxyPen oxyPen = new OxyPen(OxyColors.DarkOrange, 2, LineStyle.Dash);
                rc.DrawLine(PlotModel.PlotArea.Left, yScreenTransformedValue, PlotModel.PlotArea.Right,
                    yScreenTransformedValue, oxyPen, EdgeRenderingMode);

                // ResourceLoader must be set while the average is shown. A missing "AverageFormat"
                // resource makes string.Format throw.
                string averageTextValue = string.Format(ResourceLoader.GetString("AverageFormat"), Average);

                // Measured one point larger than the drawn text, so the box leaves a small margin
                // around it.
                OxySize txtSize = rc.MeasureText(averageTextValue, this.ActualFont, (double)this.ActualFontSize + 1.0, this.ActualFontWeight);

                // The label sits 3 px inside the plot's left edge, raised by its own height plus
                // LabelMargin so it rests above the line.
                ScreenPoint textPoint = new ScreenPoint(this.PlotModel.PlotArea.Left + 3, this.Transform(new DataPoint(Average, 0)).Y)
                    + new ScreenVector(0, -txtSize.Height - this.LabelMargin);

                var rect = new OxyRect(textPoint, txtSize);
                rc.DrawRectangle(rect, OxyColors.White, OxyColors.Black, 0.2, this.EdgeRenderingMode);

                rc.DrawText(
                    textPoint + new ScreenVector(1, 0), averageTextValue, OxyColors.Black, this.ActualFont, this.ActualFontSize, this.ActualFontWeight);
            }
        }

        public override TrackerHitResult GetNearestPoint(ScreenPoint point, bool interpolate)
        {
            DataPoint dp = this.InverseTransform(point);

            // Convert.ToInt32 rounds to the nearest integer, e.g. 2.4 gives 2 and 2.6 gives 3.
            // Positions outside the items fall back to the base implementation.
            int index = Convert.ToInt32(dp.Y);
            if (index < 0 || index >= this.ValidItems.Count)
            {
                return base.GetNearestPoint(point, interpolate);
            }

            var item = this.ValidItems[index];

            return new TrackerHitResult
            {
                Series = this,
                DataPoint = dp,
                Position = point,
                Item = item,
                Index = index,
                Text = this.GetTrackerText(item, item, index),
            };
        }

        private int GetCategoryIndex(BarItem item, int defaultIndex)
        {
            // A negative CategoryIndex means the bar's list position is used.
            // EOutputConsumptionViewModel creates every item with -1.
            if (item.CategoryIndex < 0)
            {
                return defaultIndex;
            } // if

            return item.CategoryIndex;
        } // GetCategoryIndex
    } // BarSeriesWithAverage
}
