/*
 * Turns a license rule's per-day consumption figures into bindable numbers and a bar chart with an
 * optional average line. Assigning LicenseResourceInfo starts the whole chain:
 * UpdateBaseParameters copies the limit, the day array and the grace state, then recomputes the
 * average and rebuilds the plot. Changing NumDaysToShow or ShowAverage reruns only the affected
 * steps. Setters raise change notifications only when the value differs. Because
 * MaxConsumptionEffective is derived, the setters of its inputs raise its notification too. Every
 * change builds a fresh PlotModel rather than editing the existing one.
 */
using System;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using PellaRix;

namespace MiviRa
{
    public class EOutputConsumptionViewModel : ViewModelBase, IStringResolver
    {
        /// <summary>
        /// Default chart window of seven days; it matches the first entry of AllDaysToShow.
        /// </summary>
        private int _NumDaysToShow = 7;
        private bool _ShowAverage = true;

        private LicenseRule _LicenseResourceInfo;
        private int _MaxConsumption;
        private int _MaxConsumptionGrace;
        private int _ConsumptionPeriodDays;
        /// <summary>
        /// Per-day values. The chart labels index 0 with today's date and index k with the date k
        /// days earlier.
        /// </summary>
        private int[] _ConsumptionPerDays;
        private GracePeriodState _GraceState;
        private int _Consumption;
        private int _AverageConsumption;
        private string _GracePeriodStatusTest;
        private bool _ShowGracePeriodStatusTest;
        private PlotModel _ConsumptionPlotModel;

        private const string ValueAxisKey = "Value";
        private const string CategoryAxisKey = "Category";

        public EOutputConsumptionViewModel(MainViewModel Owner)
        {
            this.Owner = Owner;
        }

        public MainViewModel Owner
        {
            get;
        }

        public LicenseRule LicenseResourceInfo
        {
            get
            {
                return _LicenseResourceInfo;
            }
            set
            {
                // Compared by reference, so assigning the same rule object again does not refresh
                // anything. UpdateBaseParameters needs a non-null rule with at least one
                // ExtraQuotaLevels entry and a non-null, non-empty Regions array.
                if (value != this._LicenseResourceInfo)
                {
                    this._LicenseResourceInfo = value;
                    this.RaisePropertyChanged("LicenseResourceInfo");

                    UpdateBaseParameters();
                } // if
            }
        }

        public int MaxConsumption
        {
            get
            {
                return _MaxConsumption;
            }
            set
            {
                if (value != this._MaxConsumption)
                {
                    this._MaxConsumption = value;
                    this.RaisePropertyChanged("MaxConsumption");
                    this.RaisePropertyChanged("MaxConsumptionEffective");
                } // if
            }
        }

        public int MaxConsumptionGrace
        {
            get
            {
                return _MaxConsumptionGrace;
            }
            set
            {
                if (value != this._MaxConsumptionGrace)
                {
                    this._MaxConsumptionGrace = value;
                    this.RaisePropertyChanged("MaxConsumptionGrace");
                    this.RaisePropertyChanged("MaxConsumptionEffective");
                } // if
            }
        }

        public int MaxConsumptionEffective
        {
            get
            {
                // UpdateBaseParameters sets the grace limit to twice the base limit, so a base of
                // 500 yields 1000 while the grace period is Active and 500 in every other state.
                return GraceState == GracePeriodState.Active ? MaxConsumptionGrace : MaxConsumption;
            }
        }

        public int ConsumptionPeriodDays
        {
            get
            {
                return _ConsumptionPeriodDays;
            }
            set
            {
                if (value != this._ConsumptionPeriodDays)
                {
                    this._ConsumptionPeriodDays = value;
                    this.RaisePropertyChanged("ConsumptionPeriodDays");
                } // if
            }
        }

        public int[] ConsumptionPerDays
        {
            get
            {
                return _ConsumptionPerDays;
            }
            set
            {
                // Arrays are compared by reference, so changing elements inside the same array
                // raises no notification.
                if (value != this._ConsumptionPerDays)
                {
                    this._ConsumptionPerDays = value;
                    this.RaisePropertyChanged("ConsumptionPerDays");
                } // if
            }
        }

        public GracePeriodState GraceState
        {
            get
            {
                return _GraceState;
            }
            set
            {
                if (value != this._GraceState)
                {
                    this._GraceState = value;
                    this.RaisePropertyChanged("GraceState");
                    this.RaisePropertyChanged("MaxConsumptionEffective");
                } // if
            }
        }

        public int Consumption
        {
            get
            {
                return _Consumption;
            }
            set
            {
                if (value != this._Consumption)
                {
                    this._Consumption = value;
                    this.RaisePropertyChanged("Consumption");
                } // if
            }
        }

        public int AverageConsumption
        {
            get
            {
                return _AverageConsumption;
            }
            set
            {
                if (value != this._AverageConsumption)
                {
                    this._AverageConsumption = value;
                    this.RaisePropertyChanged("AverageConsumption");
                } // if
            }
        }

        public string GracePeriodStatusTest
        {
            get
            {
                return _GracePeriodStatusTest;
            }
            set
            {
                if (value != this._GracePeriodStatusTest)
                {
                    this._GracePeriodStatusTest = value;
                    this.RaisePropertyChanged("GracePeriodStatusTest");
                } // if
            }
        }

        public bool ShowGracePeriodStatusTest
        {
            get
            {
                return _ShowGracePeriodStatusTest;
            }
            set
            {
                if (value != this._ShowGracePeriodStatusTest)
                {
                    this._ShowGracePeriodStatusTest = value;
                    this.RaisePropertyChanged("ShowGracePeriodStatusTest");
                } // if
            }
        }

        public int NumDaysToShow
        {
            get
            {
                return _NumDaysToShow;
            }
            set
            {
                if (value != this._NumDaysToShow)
                {
                    this._NumDaysToShow = value;
                    this.RaisePropertyChanged("NumDaysToShow");

                    // The average must be recomputed first, because CreateConsumptionPlotModel
                    // copies AverageConsumption into the series.
                    UpdateAverageConsumption();
                    UpdateDiagram();
                } // if
            }
        }

        public int[] AllDaysToShow
        {
            get
            {
                // Choices offered for NumDaysToShow. A new array is returned on every read.
                return new int[] { 7, 15, 30, 60 };
            }
        }

        public bool ShowAverage
        {
            get
            {
                return _ShowAverage;
            }
            set
            {
                if (value != this._ShowAverage)
                {
                    this._ShowAverage = value;
                    this.RaisePropertyChanged("ShowAverage");
                    UpdateDiagram();
                } // if
            }
        }

        public PlotModel ConsumptionPlotModel
        {
            get
            {
                return _ConsumptionPlotModel;
            }
            set
            {
                if (value != this._ConsumptionPlotModel)
                {
                    this._ConsumptionPlotModel = value;
                    this.RaisePropertyChanged("ConsumptionPlotModel");
                } // if
            }
        }

        private void UpdateBaseParameters()
        {
            // The first quota level is the base limit, and the grace limit is derived from it.
            MaxConsumption = _LicenseResourceInfo.ExtraQuotaLevels[0];
            MaxConsumptionGrace = MaxConsumption * 2;

            // The consumption period is fixed at seven days. Consumption sums the first seven
            // entries, or all entries if the array is shorter.
            ConsumptionPeriodDays = 7;
            ConsumptionPerDays = _LicenseResourceInfo.Regions;
            Consumption = ConsumptionPerDays.Take(ConsumptionPeriodDays).Sum();

            GraceState = _LicenseResourceInfo.GracePeriod;
            GracePeriodStatusTest = LicenseStatusExtensions.GetStatusMessage(_LicenseResourceInfo, Thread.CurrentThread.CurrentUICulture, true);

            // The status text is shown only while the grace period is Active or Expired.
            ShowGracePeriodStatusTest = GraceState == GracePeriodState.Active || GraceState == GracePeriodState.Expired;

            // Order matters: the diagram reads the average computed just before it.
            UpdateAverageConsumption();
            UpdateDiagram();
        }

        private void UpdateAverageConsumption()
        {
            // Averages the first NumDaysToShow entries. Enumerable.Average throws
            // InvalidOperationException on an empty sequence, so the array must be non-empty.
            // Rounding is always upward, e.g. [3,4,4] gives 11/3 ≈ 3.67, which becomes 4.
            double Average = ConsumptionPerDays.Take(NumDaysToShow).Average();
            AverageConsumption = (int)Math.Ceiling(Average);
        }

        private void UpdateDiagram()
        {
            // Replacing the model object, rather than mutating it, raises ConsumptionPlotModel's
            // notification so the bound view redraws.
            ConsumptionPlotModel = CreateConsumptionPlotModel();
        } // UpdateDiagram

        private PlotModel CreateConsumptionPlotModel()
        {
            DateTime TodayDate = DateTime.Today;
            int[] ConsumptionValuesToShow = ConsumptionPerDays.Take(NumDaysToShow).ToArray();

            var plotModel = new PlotModel
            {
                Title = Properties.Resources.euk,
                PlotAreaBackground = OxyColors.White,
            }; // PlotModel

            // With no values the chart has only a title. This also keeps Max() further down from
            // running on an empty array.
            if (!ConsumptionValuesToShow.Any())
            {
                return plotModel;
            } // if

            // Add series
            BarSeriesWithAverage BarSeries = new BarSeriesWithAverage()
            {
                Average = AverageConsumption,
                IsAverageVisible = ShowAverage,
                ResourceLoader = this,
                XAxisKey = ValueAxisKey,
                YAxisKey = CategoryAxisKey,
                LabelPlacement = OxyPlot.Series.LabelPlacement.Outside,
                TrackerFormatString = "{2}",
                ItemsSource = ConsumptionValuesToShow.Reverse().Select(item => new BarItem(item, -1)),
            }; // BarSeries

            // Each BarItem carries category index -1, so BarSeriesWithAverage places every bar by
            // its list position. The items are reversed so the oldest day comes first and today
            // last.
            plotModel.Series.Add(BarSeries);

            // Add category axis
            int nthToShow = ConsumptionValuesToShow.Length > 30 ? 2 : 1;
            // Labels are built in the same reversed order as the bars, e.g. for 3 days: today-2,
            // today-1, today. Above 30 values only every second label is filled, those whose day
            // offset is even, and today is always labelled.
            CategoryAxis CategoryAxis = new CategoryAxis
            {
                Position = AxisPosition.Bottom,
                Key = CategoryAxisKey,
                Angle = 90,
                IsPanEnabled = false,
                IsZoomEnabled = false,
                ItemsSource = Enumerable.Range(0, ConsumptionValuesToShow.Length).Reverse().Select(idx => idx % nthToShow == 0 ? TodayDate.AddDays(-idx).ToShortDateString() : ""),
            };

            plotModel.Axes.Add(CategoryAxis);

            // Add value axis
            int maxConsumptionValue = ConsumptionValuesToShow.Max();
            // Headroom above the tallest bar is a tenth of it, but at least 2. For example, a
            // maximum of 45 gives 4 and an axis maximum of 49, while a maximum of 5 gives 2 and an
            // axis maximum of 7.
            int valueAxisMaxTreshold = Math.Max(maxConsumptionValue / 10, 2);
            LinearAxis ValueAxis = new LinearAxis
            {
                TickStyle = TickStyle.Outside,
                Position = AxisPosition.Left,
                Key = ValueAxisKey,
                IsPanEnabled = false,
                IsZoomEnabled = false,
                Minimum = 0,
                Maximum = maxConsumptionValue + valueAxisMaxTreshold,
                MajorStep = CalculateMajorStepXAxis(maxConsumptionValue + valueAxisMaxTreshold, 8)
            }; // ValueAxis

            plotModel.Axes.Add(ValueAxis);

            return plotModel;

        } // CreateConsumptionPlotModel

        /// <summary>
        /// Lets BarSeriesWithAverage fetch its "AverageFormat" text. ResourceManager.GetString uses
        /// the current UI culture and returns null for an unknown key.
        /// </summary>
        public string GetString(string key) { return Properties.Resources.ResourceManager.GetString(key); }

        private int CalculateMajorStepXAxis(int maximum, int nSteps)
        {
            // Integer division splits the range into about nSteps parts before rounding to a nice
            // value, e.g. 49/8 = 6. The floor of 1 keeps small ranges such as 7/8 = 0 from asking
            // for a zero step.
            return MathHelpers.NiceStep(Math.Max(maximum / nSteps, 1));
        }
    }
}
