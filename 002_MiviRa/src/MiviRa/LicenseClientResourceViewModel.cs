/*
 * Holds one license rule (one resource type) and the per-role view models built from its usage
 * features. The constructor picks ShowRoles from the resource type, then calls Update, which
 * copies the rule's settings and either rebuilds the role array or refreshes the existing roles in
 * place. Features are grouped by their Priority, which is used as the role number, and ordered by
 * Weight before each group is handed to a role. Child view models read ResourceType,
 * IsAutoCheckInLicense and TolerancePeriod from this object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using PellaRix;

namespace MiviRa
{
	public class LicenseClientResourceViewModel : GalaSoft.MvvmLight.ViewModelBase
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

		public LicenseClientGroupViewModel ParentViewModel
		{
			get;
		}

		/// <summary>
		/// Starts as an empty array rather than null, so the Length comparison in the first Update
		/// call is valid.
		/// </summary>
		public LicenseClientRoleViewModel[] LicenseClientRoles
		{
			get;
			protected set;
		} = new LicenseClientRoleViewModel[0];

		protected LicenseResourceType _ResourceType;
		public virtual LicenseResourceType ResourceType
		{
			get
			{
				return this._ResourceType;
			}
			set
			{
				if (value != _ResourceType)
				{
					this._ResourceType = value;
					this.RaisePropertyChanged(nameof(ResourceType));
					this.RaisePropertyChanged(nameof(ResourceTypeName));
				}
			}
		}
		/// <summary>
		/// Localized plural label for the two known types; any other value falls back to the enum's
		/// own name.
		/// </summary>
		public string ResourceTypeName
		{
			get
			{
				switch (ResourceType)
				{
					case LicenseResourceType.User:
						return Properties.Resources.RepeatedUsers;

					case LicenseResourceType.Printer:
						return Properties.Resources.RepeatedPrinters;

					default:
						return ResourceType.ToString();
				}
			}
		}

		protected bool _AreMultipleResourceTypes;
		public virtual bool AreMultipleResourceTypes
		{
			get
			{
				return this._AreMultipleResourceTypes;
			}
			set
			{
				if (value != _AreMultipleResourceTypes)
				{
					this._AreMultipleResourceTypes = value;
					this.RaisePropertyChanged(nameof(AreMultipleResourceTypes));
				}
			}
		}

		protected bool _ShowRoles;
		public virtual bool ShowRoles
		{
			get
			{
				return this._ShowRoles;
			}
			set
			{
				if (value != _ShowRoles)
				{
					this._ShowRoles = value;
					this.RaisePropertyChanged(nameof(ShowRoles));
				}
			}
		}

		protected bool _IsAutoCheckInLicense;
		public virtual bool IsAutoCheckInLicense
		{
			get
			{
				return this._IsAutoCheckInLicense;
			}
			set
			{
				if (value != _IsAutoCheckInLicense)
				{
					this._IsAutoCheckInLicense = value;
					this.RaisePropertyChanged(nameof(IsAutoCheckInLicense));
				}
			}
		}

		protected TimeSpan _TolerancePeriod;
		public virtual TimeSpan TolerancePeriod
		{
			get
			{
				return this._TolerancePeriod;
			}
			set
			{
				if (value != _TolerancePeriod)
				{
					this._TolerancePeriod = value;
					this.RaisePropertyChanged(nameof(TolerancePeriod));
				}
			}
		}

		#endregion Properties

		#region Constructors

		/// <summary>
		/// ShowRoles is decided only here, from the rule's type at construction. For users it
		/// follows the main view model setting, for printers it is always true, and for other types
		/// it is false.
		/// </summary>
		public LicenseClientResourceViewModel(MainViewModel mainViewModel, LicenseClientGroupViewModel parentViewModel, LicenseRule licenseResource, bool areMultipleResourceTypes)
		{
			this.MainViewModel = mainViewModel;
			this.ParentViewModel = parentViewModel;

			switch (licenseResource.ResourceType)
			{
				case LicenseResourceType.User:
					this.ShowRoles = this.MainViewModel.NumLicensesShowUsers;
					break;

				case LicenseResourceType.Printer:
					this.ShowRoles = true;
					break;

				default:
					this.ShowRoles = false;
					break;
			}

			this.Update(areMultipleResourceTypes, licenseResource);

			// Any property change on the localization singleton re-raises ResourceTypeName, so the
			// label follows a language switch. The handler captures this instance.
			LocalizationStrings.Instance.PropertyChanged += (object sender, PropertyChangedEventArgs ea) => this.RaisePropertyChanged(nameof(ResourceTypeName));
		}

		#endregion Constructors

		#region Methods

		public void Update(bool areMultipleResourceTypes, LicenseRule licenseResource)
		{
			this.ResourceType = licenseResource.ResourceType;
			this.AreMultipleResourceTypes = areMultipleResourceTypes;
			// Auto check-in is taken to apply when the rule has entries.
			this.IsAutoCheckInLicense = licenseResource.HasEntries();
			this.TolerancePeriod = licenseResource.Resource.TolerancePeriod;

			// When there is more than one role, role 0 gets no view model. For example, NumRoles 3
			// builds roles 1 and 2 only.
			bool skipUndetermined = (licenseResource.Resource.NumRoles > 1);

			if (LicenseClientRoles.Length != licenseResource.Resource.NumRoles)
			{
				var licenseClientRoles = new List<LicenseClientRoleViewModel>();
				for (var role = (skipUndetermined ? 1 : 0); role < licenseResource.Resource.NumRoles; role++)
				{
					// Features for this role sorted by Weight, which is the key the role merge
					// compares for user resources.
					var licenseUsages = licenseResource.Features.Where(u => u.Priority == role).OrderBy(u => u.Weight);
					// The ports array is indexed by the absolute role number, not by the position
					// in the list being built.
					var maxLicenseUnits = licenseResource.GetResourcePorts()[role];
					licenseClientRoles.Add(new LicenseClientRoleViewModel(MainViewModel, this, licenseUsages, role, maxLicenseUnits, skipUndetermined));
				}

				this.LicenseClientRoles = licenseClientRoles.ToArray();
				this.RaisePropertyChanged(nameof(LicenseClientRoles));
			}
			else
			{
				for (var role = (skipUndetermined ? 1 : 0); role < licenseResource.Resource.NumRoles; role++)
				{
					// Maps the role to its array slot. With role 0 skipped, role 2 goes to slot 1;
					// otherwise the slot equals the role.
					var idx = (!skipUndetermined ? role : role - 1);

					var licenseUsages = licenseResource.Features.Where(u => u.Priority == role).OrderBy(u => u.Weight);

					LicenseClientRoles[idx].Update(licenseUsages);
				}
			}
		}

		[System.Diagnostics.Conditional("DEBUG")]
		public void TraceDump()
		{
			System.Diagnostics.Trace.WriteLine($"{this.GetType().Name} ID:{this.ID} ResourceType:{this.ResourceType} ShowRoles:{this.ShowRoles}");

			foreach (var licenseClientRole in this.LicenseClientRoles)
			{
				System.Diagnostics.Trace.IndentLevel++;

				System.Diagnostics.Trace.IndentLevel--;
			}
		}

		#endregion Methods
	}
}
