/*
 * Places the CurrentValue label along a progress bar's indicator and keeps it there as the
 * indicator resizes. On load it finds the template's PART_Indicator and listens to its size
 * changes. Each width change goes through SetCurrentValueWidth, which computes an offset into
 * _position once and then translates the label to the indicator width minus that offset. The
 * offset keeps the label centred on the indicator's end, unless that would run past the track's
 * right end or its left edge.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using MiviRa.Properties;

namespace MiviRa
{
    /// <summary>
    /// Interaction logic for ConsumptionProgressBar.xaml
    /// </summary>
    public partial class ConsumptionProgressBar : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int), typeof(ConsumptionProgressBar), new FrameworkPropertyMetadata(default(int)));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(int), typeof(ConsumptionProgressBar), new FrameworkPropertyMetadata(default(int)));

        public static readonly DependencyProperty GraceMinimumProperty = DependencyProperty.Register("GraceMinimum", typeof(int), typeof(ConsumptionProgressBar), new FrameworkPropertyMetadata(default(int)));

        public static readonly DependencyProperty IsGracePeriodActiveProperty = DependencyProperty.Register("IsGracePeriodActive", typeof(bool), typeof(ConsumptionProgressBar), new FrameworkPropertyMetadata(default(bool)));

        public static readonly DependencyProperty IsGracePeriodExpiredProperty = DependencyProperty.Register("IsGracePeriodExpired", typeof(bool), typeof(ConsumptionProgressBar), new FrameworkPropertyMetadata(default(bool)));

        FrameworkElement _pb;
        /// <summary>
        /// NaN means the label offset has not been worked out yet; once set, it is reused for every
        /// later width.
        /// </summary>
        double _position = double.NaN;

        public ConsumptionProgressBar()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public int Value
        {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int Maximum
        {
            get { return (int)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public int GraceMinimum
        {
            get { return (int)GetValue(GraceMinimumProperty); }
            set { SetValue(GraceMinimumProperty, value); }
        }

        public bool IsGracePeriodActive
        {
            get { return (bool)GetValue(IsGracePeriodActiveProperty); }
            set { SetValue(IsGracePeriodActiveProperty, value); }
        }

        public bool IsGracePeriodExpired
        {
            get { return (bool)GetValue(IsGracePeriodExpiredProperty); }
            set { SetValue(IsGracePeriodExpiredProperty, value); }
        }

        void OnLoaded(object sender, RoutedEventArgs args)
        {
            // PART_Indicator must exist in Bar's template, because the next line subscribes to its
            // SizeChanged without a null check.
            _pb = Bar.ZDescendants<FrameworkElement>(x => x.Name == "PART_Indicator").FirstOrDefault();

            _pb.SizeChanged += OnProgressSizeChanged;

            SetCurrentValueWidth(new Size(_pb.ActualWidth, _pb.ActualHeight), true);
        }

        void OnUnloaded(object sender, RoutedEventArgs args)
        {
            _pb.SizeChanged -= OnProgressSizeChanged;
        }

        void OnProgressSizeChanged(object sender, SizeChangedEventArgs args)
        {
            if (args.WidthChanged)
            {
                // A resize from a near-zero width does not fix the offset, so the first layout
                // pass of an unsized indicator cannot lock in a position.
                SetCurrentValueWidth(args.NewSize, args.PreviousSize.Width > 0.1);
            }
        }

        void SetCurrentValueWidth(Size barSize, bool setIfNaN)
        {
            FrameworkElement pb = Bar.ZDescendants<FrameworkElement>(x => x.Name == "PART_Track").FirstOrDefault();

            if (pb != null)
            {
                if (double.IsNaN(_position) && setIfNaN)
                {
                    CalculatePosition(barSize);
                }

                CurrentValue.RenderTransform = new TranslateTransform(barSize.Width - _position, 0);
            }
        }

        /// <summary>
        /// Works out the label's offset back from the indicator's right end, where valueW is half
        /// the label width. Example with track 200 and label 40 (valueW 20): indicator 190 gives
        /// right 10 and _position 30, so the label sits at 160 and ends at the track end. Indicator
        /// 100 gives _position 20, so the label sits at 80, centred on 100. Indicator 10 gives left
        /// 10 and _position 10, so the label sits at 0.
        /// </summary>
        void CalculatePosition(Size barSize)
        {
            var trackW = Bar.ActualWidth;
            var barW = barSize.Width;

            var valueW = CurrentValue.ActualWidth / 2;

            var right = barW + valueW - trackW;
            var left = barW;

            if (IsGracePeriodActive)
            {
                // With a grace period active, a short indicator puts the label at half the track
                // width instead of at the left edge.
                left = barW - trackW / 2;
            }

            var leftTooFar = left - valueW < 0;

            if (right > 0)
            {
                _position = valueW + right;
            }
            else if (leftTooFar)
            {
                _position = left;
            }
            else
            {
                _position = valueW;
            }
        }
    }
}
