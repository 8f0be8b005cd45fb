/*
 * Wraps one license usage entry (a cache item) of a role for display, including the clients shown
 * beneath it. The constructor copies the fields that identify the entry and then calls Update,
 * which the parent role also calls for later refreshes. Update works out the visibility flags from
 * the resource view model two levels up (its type and auto check-in setting), copies the usage
 * counters and state, and rebuilds the child client view models. Each setter raises change
 * notifications only when the value really changes, and it also raises any derived property that
 * depends on it. IsPermanent can only be written through SetIsPermanent.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PellaRix;

namespace MiviRa
{
	public class LicenseClientInstanceViewModel : GalaSoft.MvvmLight.ViewModelBase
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

		public LicenseClientRoleViewModel ParentViewModel
		{
			get;
		}

		public CacheItem LicenseUsage
		{
			get;
		}

		public int Index
		{
			get;
		}

		/// <summary>
		/// One-based text for the zero-based Index, so an entry with Weight 0 shows as "1".
		/// </summary>
		public string IndexFormatted
		{
			get
			{
				return (this.Index + 1).ToString();
			}
		}

		public ObservableCollection<LicenseClientViewModel> LicenseClients
		{
			get;
		} = new ObservableCollection<LicenseClientViewModel>();

		protected string _LicenseResourceUrl;
		/// <summary>
		/// The setter also raises HasLicenseResourceUrl, because that property is derived from this
		/// value and would otherwise show stale data.
		/// </summary>
		public virtual string LicenseResourceUnitUrl
		{
			get
			{
				return this._LicenseResourceUrl;
			}
			set
			{
				if (value != _LicenseResourceUrl)
				{
					this._LicenseResourceUrl = value;
					this.RaisePropertyChanged(nameof(LicenseResourceUnitUrl));
					this.RaisePropertyChanged(nameof(HasLicenseResourceUrl));
				}
			}
		}

		protected string _LicenseResourceUnitName;
		public virtual string LicenseResourceUnitName
		{
			get
			{
				return this._LicenseResourceUnitName;
			}
			set
			{
				if (value != _LicenseResourceUnitName)
				{
					this._LicenseResourceUnitName = value;
					this.RaisePropertyChanged(nameof(LicenseResourceUnitName));
				}
			}
		}

		/// <summary>
		/// False for both null and an empty URL, so either one hides whatever is bound to this
		/// property.
		/// </summary>
		public bool HasLicenseResourceUrl
		{
			get
			{
				return !string.IsNullOrEmpty(this.LicenseResourceUnitUrl);
			}
		}

		protected EntryPolicyKind _UsageType;
		public virtual EntryPolicyKind UsageType
		{
			get
			{
				return this._UsageType;
			}
			set
			{
				if (value != _UsageType)
				{
					this._UsageType = value;
					this.RaisePropertyChanged(nameof(UsageType));
				}
			}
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

		protected bool _ShowLicenseClients;
		public virtual bool ShowLicenseClients
		{
			get
			{
				return this._ShowLicenseClients;
			}
			set
			{
				if (value != _ShowLicenseClients)
				{
					this._ShowLicenseClients = value;
					this.RaisePropertyChanged(nameof(ShowLicenseClients));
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

		protected bool _ShowIsPermanent;
		public virtual bool ShowIsPermanent
		{
			get
			{
				return this._ShowIsPermanent;
			}
			set
			{
				if (value != _ShowIsPermanent)
				{
					this._ShowIsPermanent = value;
					this.RaisePropertyChanged(nameof(ShowIsPermanent));
				}
			}
		}

		protected bool _IsDisabled;
		public virtual bool IsDisabled
		{
			get
			{
				return this._IsDisabled;
			}
			set
			{
				if (value != _IsDisabled)
				{
					this._IsDisabled = value;
					this.RaisePropertyChanged(nameof(IsDisabled));
					// IsChangePermanentEnabled reads IsDisabled, so it has to be re-raised here.
					this.RaisePropertyChanged(nameof(IsChangePermanentEnabled));
				}
			}
		}

		protected bool _ShowIsDisabled;
		public virtual bool ShowIsDisabled
		{
			get
			{
				return this._ShowIsDisabled;
			}
			set
			{
				if (value != _ShowIsDisabled)
				{
					this._ShowIsDisabled = value;
					this.RaisePropertyChanged(nameof(ShowIsDisabled));
				}
			}
		}

		protected bool _ShowLicenseClientDetails;
		public virtual bool ShowLicenseClientDetails
		{
			get
			{
				return this._ShowLicenseClientDetails;
			}
			set
			{
				if (value != _ShowLicenseClientDetails)
				{
					this._ShowLicenseClientDetails = value;
					this.RaisePropertyChanged(nameof(ShowLicenseClientDetails));
				}
			}
		}

		protected bool _ShowLicenseClientInstanceDetails;
		public virtual bool ShowLicenseClientInstanceDetails
		{
			get
			{
				return this._ShowLicenseClientInstanceDetails;
			}
			set
			{
				if (value != _ShowLicenseClientInstanceDetails)
				{
					this._ShowLicenseClientInstanceDetails = value;
					this.RaisePropertyChanged(nameof(ShowLicenseClientInstanceDetails));
				}
			}
		}

		protected bool _ShowTimeLastUsed;
		public virtual bool ShowTimeLastUsed
		{
			get
			{
				return this._ShowTimeLastUsed;
			}
			set
			{
				if (value != _ShowTimeLastUsed)
				{
					this._ShowTimeLastUsed = value;
					this.RaisePropertyChanged(nameof(ShowTimeLastUsed));
				}
			}
		}

		protected bool _IsPermanent;
		/// <summary>
		/// Writes are ignored unless _MakeIsPermanentWritable is set, so a binding or caller that
		/// assigns this property directly changes nothing; only SetIsPermanent can change the
		/// value.
		/// </summary>
		public bool IsPermanent
		{
			get
			{
				return this._IsPermanent;
			}
			set
			{
				if (value != _IsPermanent && this._MakeIsPermanentWritable)
				{
					this._IsPermanent = value;
					this.RaisePropertyChanged(nameof(IsPermanent));
					this.RaisePropertyChanged(nameof(IsChangePermanentEnabled));
				}
			}
		}

		/// <summary>
		/// True when the entry is permanent or not disabled. For example, disabled and not
		/// permanent gives false, while disabled and permanent gives true, so a permanent entry can
		/// still be changed back.
		/// </summary>
		public virtual bool IsChangePermanentEnabled
		{
			get
			{
				return this.IsPermanent || !this.IsDisabled;
			}
		}

		protected bool _ShowDetails;
		public virtual bool ShowDetails
		{
			get
			{
				return this._ShowDetails;
			}
			set
			{
				if (value != _ShowDetails)
				{
					this._ShowDetails = value;
					this.RaisePropertyChanged(nameof(ShowDetails));
				}
			}
		}

		protected DateTime _TimeLastUsed;
		public virtual DateTime TimeLastUsed
		{
			get
			{
				return this._TimeLastUsed;
			}
			set
			{
				if (value != _TimeLastUsed)
				{
					this._TimeLastUsed = value;
					this.RaisePropertyChanged(nameof(TimeLastUsed));
				}
			}
		}

		protected bool _IsReservedLicense;
		public virtual bool IsReservedLicense
		{
			get
			{
				return this._IsReservedLicense;
			}
			set
			{
				if (value != _IsReservedLicense)
				{
					this._IsReservedLicense = value;
					this.RaisePropertyChanged(nameof(IsReservedLicense));
				}
			}
		}

		#endregion Properties

		#region Constructors

		/// <summary>
		/// Index, URL, unit name, UsageType and ShowLicenseClients are set only here and never
		/// refreshed by Update. The role merge depends on this: it replaces the whole view model
		/// when the mode of a matching entry changes. The parent role and its parent resource must
		/// be non-null, because both are dereferenced.
		/// </summary>
		public LicenseClientInstanceViewModel(MainViewModel mainViewModel, LicenseClientRoleViewModel parentViewModel, CacheItem licenseUsage)
		{
			this.MainViewModel = mainViewModel;
			this.ParentViewModel = parentViewModel;
			this.LicenseUsage = licenseUsage;

			this.Index = licenseUsage.Weight;
			this.LicenseResourceUnitUrl = licenseUsage.Tag;
			// Null when the usage has no items, because of FirstOrDefault followed by the
			// null-conditional operator.
			this.LicenseResourceUnitName = licenseUsage.Items.FirstOrDefault()?.LicenseResourceUnitName;
			this.UsageType = licenseUsage.Mode;
			this.ShowLicenseClients = (this.ParentViewModel.ParentViewModel.ResourceType == LicenseResourceType.User);

			// Runs after UsageType is assigned, because ShowIsPermanent reads UsageType.
			this.Update(licenseUsage);
		}

		#endregion Constructors

		#region Methods

		public void Update(CacheItem licenseUsage)
		{
			this.ShowForceCheckIn =
				this.ParentViewModel.ParentViewModel.ResourceType == LicenseResourceType.Printer &&
				!this.ParentViewModel.ParentViewModel.IsAutoCheckInLicense;

			// Shown for printers with auto check-in, or for user entries whose mode is Exclusive.
			// For example, a user entry with any other mode hides it.
			this.ShowIsPermanent =
				(this.ParentViewModel.ParentViewModel.ResourceType == LicenseResourceType.Printer &&
				this.ParentViewModel.ParentViewModel.IsAutoCheckInLicense) ||
				(this.ParentViewModel.ParentViewModel.ResourceType == LicenseResourceType.User &&
				this.UsageType == EntryPolicyKind.Exclusive);

			this.ShowIsDisabled =
				this.ParentViewModel.ParentViewModel.ResourceType == LicenseResourceType.Printer &&
				this.ParentViewModel.ParentViewModel.IsAutoCheckInLicense;

			this.ShowTimeLastUsed = this.ShowIsPermanent;

			this.ShowLicenseClientDetails = (this.ParentViewModel.ParentViewModel.ResourceType == LicenseResourceType.User);
			this.ShowLicenseClientInstanceDetails = (this.ParentViewModel.ParentViewModel.ResourceType == LicenseResourceType.Printer);

			this.NumInstances = licenseUsage.Hits;
			// Goes through SetIsPermanent because a direct assignment to IsPermanent would be
			// dropped.
			this.SetIsPermanent(licenseUsage.IsPermanent);
			this.IsDisabled = licenseUsage.IsDisabled;
			// The last-used time shown comes from the usage's ExpiresAt value.
			this.TimeLastUsed = licenseUsage.ExpiresAt;
			this.IsReservedLicense = (
				ParentViewModel.ParentViewModel.ResourceType == LicenseResourceType.User && licenseUsage.IsPermanent);

			// User entries show at most one client; every other resource type takes all items,
			// since int.MaxValue never limits Take.
			var licenseClientsToShow =
				(
					this.ParentViewModel.ParentViewModel.ResourceType == LicenseResourceType.User
					? 1
					: int.MaxValue
				);

			// The children are cleared and recreated on every Update, so nothing set on the old
			// client view models carries over.
			this.LicenseClients.Clear();
			LicenseClients.AddRange(licenseUsage.Items.Take(licenseClientsToShow)
				.Select(ll => new LicenseClientViewModel(MainViewModel, this, ll)));
		}

		/// <summary>
		/// Opened only for the duration of one assignment in SetIsPermanent, then closed again, so
		/// the IsPermanent guard blocks every other write.
		/// </summary>
		protected bool _MakeIsPermanentWritable;
		public void SetIsPermanent(bool isPermanent)
		{
			this._MakeIsPermanentWritable = true;
			this.IsPermanent = isPermanent;
			this._MakeIsPermanentWritable = false;
		}

		/// <summary>
		/// The Conditional attribute drops calls to this method from builds without DEBUG defined.
		/// It writes one summary line for this entry.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		public void TraceDump()
		{
			System.Diagnostics.Trace.WriteLine($"{this.GetType().Name} ID:{this.ID} Index:{this.Index} ShowLicenseClients:{this.ShowLicenseClients} ShowDetails:{this.ShowDetails}");

			foreach (var licenseClient in this.LicenseClients)
			{
				System.Diagnostics.Trace.IndentLevel++;

				System.Diagnostics.Trace.IndentLevel--;
			}
		}

		#endregion Methods
	}
}
