/*
 * Presents a group of license rules as one entry, holding one child view model per rule. The
 * constructor rejects an empty array and calls Update, which can be called again later with fresh
 * rules. Update reconciles the existing ObservableCollection in place by merging on ResourceType
 * rather than rebuilding it, so bound lists see only individual inserts, removals and item
 * updates. The display name comes from the first rule of the array.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight;
using JaldeVik;
using PellaRix;

namespace MiviRa
{
    public class LicenseClientGroupViewModel : ViewModelBase
    {
        protected string _LicenseName;

        public LicenseClientGroupViewModel(MainViewModel mainViewModel, LicenseRule[] licenseResources, string sortKey, bool isMultiLicenseMode)
        {
            this.MainViewModel = mainViewModel;
            // Update reads element 0, so an empty array is refused here before it can fail there.
            if (licenseResources.Length == 0) throw new ArgumentException("Empty array in licenseResources", "licenseResources");
            SortKey = sortKey;
            IsMultiLicenseMode = isMultiLicenseMode;

            Update(licenseResources);
        }

        public string ID { get; private set; }

        public MainViewModel MainViewModel { get; }

        public string SortKey { get; }

        public int Index { get; }

        public bool IsMultiLicenseMode { get; }

        /// <summary>
        /// Formats the one-based position, Index + 1, into a localized ordinal text.
        /// </summary>
        public string LicenseOrdinal { get { return string.Format(Properties.Resources.etl, Index + 1); } }

        public virtual string LicenseName
        {
            get
            {
                return _LicenseName;
            }
            set
            {
                if (value != this._LicenseName)
                {
                    this._LicenseName = value;
                    this.RaisePropertyChanged("LicenseName");
                } // if
            }
        }

        public void Update(LicenseRule[] licenseResources)
        {
            LicenseRule licenseResource1 = licenseResources[0];

            // Trial and expired-trial keys get a name localized to the UI culture. Other keys use
            // the stored license name.
            switch (licenseResource1.Resource.KeyStatus)
            {
                case KeyStatus.Trial:
                case KeyStatus.ExpiredTrial:
                    LicenseName = licenseResource1.Resource.GetLicenseName(Thread.CurrentThread.CurrentUICulture);
                    break;
                default:
                    LicenseName = licenseResource1.Resource.LicenseName;
                    break;
            } // switch ...

            Boolean IsMultiResourceGroup = licenseResources.Length > 1;

            // The merge expects the incoming rules and the existing children to be ordered by
            // ascending ResourceType. Trace with existing [A,C] and incoming [B,C]: A < B is
            // removed, B is inserted at 0, C matches and is updated, giving [B,C].
            int Insert = 0;
            foreach (LicenseRule LicenseResource in licenseResources)
            {
                while (Insert < LicenseClientResources.Count && LicenseClientResources[Insert].ResourceType < LicenseResource.ResourceType)
                {
                    LicenseClientResources.RemoveAt(Insert);
                }

                if (Insert < LicenseClientResources.Count && LicenseClientResources[Insert].ResourceType == LicenseResource.ResourceType)
                {
                    LicenseClientResources[Insert++].Update(IsMultiResourceGroup, LicenseResource);
                } // if
                else
                {
                    LicenseClientResources.Insert(Insert++, new LicenseClientResourceViewModel(this.MainViewModel, this, LicenseResource, IsMultiResourceGroup));
                }
            }

            // Children whose types come after the last incoming rule are dropped.
            while (Insert < LicenseClientResources.Count)
            {
                LicenseClientResources.RemoveAt(Insert);
            }
        }

        public ObservableCollection<LicenseClientResourceViewModel> LicenseClientResources { get; } = new ObservableCollection<LicenseClientResourceViewModel>();

        /// <summary>
        /// Calls to this method are removed at compile time unless DEBUG is defined.
        /// </summary>
        [Conditional("DEBUG")] public void TraceDump()
        {
            Trace.WriteLine($"{GetType().Name} ID:{ID} LicenseName:'{LicenseName}'");
            foreach (LicenseClientResourceViewModel LicenseClientResource in LicenseClientResources)
            {
                Trace.IndentLevel++;
                Trace.IndentLevel--;
            }
        }
    }
}
