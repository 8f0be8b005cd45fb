/*
 * Represents one client lock record under a usage entry. ClientName is built once from the
 * record's address. Update, which is called from the constructor, sets whether a forced check-in
 * and details are offered. It does this from the global LicenseChecker state and from properties
 * read up the parent chain: entry, then role, then resource.
 */
using System;
using System.Linq;
using PellaRix;

namespace MiviRa
{
	public class LicenseClientViewModel : GalaSoft.MvvmLight.ViewModelBase
	{
		#region Properties

		public string ID
		{
			get;
			private set;
		}

		public MainViewModel MainViewModel
		{
			get;
		}

		public LicenseClientInstanceViewModel ParentViewModel
		{
			get;
		}

		public LicenseRecord4 LicenseLock
		{
			get;
		}

		public string ClientName
		{
			get;
		}

		protected int _NumInstances;
		public virtual int NumInstances
		{
			get
			{
				return this._NumInstances;
			}
			set
			{
				if (value != _NumInstances)
				{
					this._NumInstances = value;
					this.RaisePropertyChanged(nameof(NumInstances));
				}
			}
		}

		protected bool _ShowForceCheckIn;
		public virtual bool ShowForceCheckIn
		{
			get
			{
				return this._ShowForceCheckIn;
			}
			set
			{
				if (value != _ShowForceCheckIn)
				{
					this._ShowForceCheckIn = value;
					this.RaisePropertyChanged(nameof(ShowForceCheckIn));
				}
			}
		}

		protected bool _CanShowDetails;
		public virtual bool CanShowDetails
		{
			get
			{
				return this._CanShowDetails;
			}
			set
			{
				if (value != _CanShowDetails)
				{
					this._CanShowDetails = value;
					this.RaisePropertyChanged(nameof(CanShowDetails));
				}
			}
		}

		/// <summary>
		/// Depends only on the parent's UsageType, which the parent fixes in its constructor.
		/// </summary>
		public virtual bool IsChangePermanentEnabled
		{
			get
			{
				return (this.ParentViewModel.UsageType == EntryPolicyKind.Exclusive);
			}
		}

		#endregion Properties

		#region Constructors

		public LicenseClientViewModel(MainViewModel mainViewModel, LicenseClientInstanceViewModel parentViewModel, LicenseRecord4 licenseLock)
		{
			this.MainViewModel = mainViewModel;
			this.ParentViewModel = parentViewModel;
			this.LicenseLock = licenseLock;
			this.ClientName = GetClientNameOfLicenseLock(licenseLock);

			this.Update(licenseLock);
		}

		#endregion Constructors

		#region Methods

		public void Update(LicenseRecord4 licenseLock)
		{
			// Every condition must hold: a valid license, a supported version for the lock's path,
			// a user resource, Exclusive mode, a parent that is not permanent, and a zero
			// tolerance period on the resource.
			this.ShowForceCheckIn =
				LicenseChecker.IsLicenseValid &&
				LicenseChecker.IsVersionSupported(licenseLock.Path.ToString()) &&
				ParentViewModel.ParentViewModel.ParentViewModel.ResourceType == LicenseResourceType.User &&
				ParentViewModel.UsageType == EntryPolicyKind.Exclusive &&
				!ParentViewModel.IsPermanent &&
				ParentViewModel.ParentViewModel.ParentViewModel.TolerancePeriod == TimeSpan.Zero;

			// Needs a valid license, a user resource and Exclusive mode; it does not need the
			// version, permanence or tolerance checks.
			this.CanShowDetails =
				LicenseChecker.IsLicenseValid &&
				ParentViewModel.ParentViewModel.ParentViewModel.ResourceType == LicenseResourceType.User &&
				ParentViewModel.UsageType == EntryPolicyKind.Exclusive;
		}

		/// <summary>
		/// Uses the edition, or the localized "Unknown" text when the edition is empty, then
		/// appends " - " and the name if there is one. For example, edition "A" and name "B" give
		/// "A - B", and edition "A" with no name gives "A".
		/// </summary>
		public static string GetClientNameOfLicenseLock(LicenseRecord4 licenseLock)
		{
			var sb = new System.Text.StringBuilder();
			sb.Append(!string.IsNullOrEmpty(licenseLock.Address.Edition) ? licenseLock.Address.Edition : Properties.Resources.Unknown);

			if (!string.IsNullOrEmpty(licenseLock.Address.Name))
			{
				sb.Append(" - ").Append(licenseLock.Address.Name);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Called only in DEBUG builds; writes the lock name and client name on one line.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		public void TraceDump()
		{
			System.Diagnostics.Trace.WriteLine($"{this.GetType().Name} ID:{this.ID} LockID:{this.LicenseLock.Name} ClientName:'{this.ClientName}'");
		}

		#endregion Methods
	}
}
