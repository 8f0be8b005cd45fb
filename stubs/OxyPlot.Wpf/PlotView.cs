// Stand-in for OxyPlot.Wpf.PlotView (OxyPlot.Wpf is not served; OxyPlot.Core is): a plain control that
// holds its PlotModel and has the model update its axes and series when it is set. It draws nothing;
// a renderer is not rebuilt here.
using System.Windows;
using System.Windows.Controls;

namespace OxyPlot.Wpf
{
    public class PlotView : Control
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register(nameof(Model), typeof(PlotModel), typeof(PlotView), new PropertyMetadata(null, OnModelChanged));

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        public void InvalidatePlot(bool updateData = true)
        {
            ((IPlotModel)Model)?.Update(updateData);
            InvalidateVisual();
        }

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PlotView)d).InvalidatePlot();
        }
    }
}
