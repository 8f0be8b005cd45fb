/*
 * Keeps the list of usage entry view models for one role in step with a fresh sequence of cache
 * items. Update walks the incoming items and the current list together in one forward pass. It
 * removes, inserts, replaces or refreshes entries in place, so unchanged entries keep their view
 * model object. The ObservableCollection then raises fine-grained notifications. Entries are
 * matched by Index against Weight for user resources and by URL otherwise, and both sequences are
 * assumed to be sorted the same way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PellaRix;

namespace MiviRa
{
	public class LicenseClientRoleViewModel : GalaSoft.MvvmLight.ViewModelBase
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

		public LicenseClientResourceViewModel ParentViewModel
		{
			get;
		}

		public int Role
		{
			get;
		}

		public int MaxLicenseUnits
		{
			get;
		}

		public bool IsMultiRoleMode
		{
			get;
		}

		public string RoleName
		{
			get
			{
				return string.Format(Properties.Resources.Role, this.Role);
			}
		}

		public ObservableCollection<LicenseClientInstanceViewModel> LicenseInstances
		{
			get;
		} = new ObservableCollection<LicenseClientInstanceViewModel>();

		/// <summary>
		/// Counted again on each read from the current entries.
		/// </summary>
		public int NumPermanentUsages
		{
			get
			{
				return this.LicenseInstances.Where((i) => i.IsPermanent).Count();
			}
		}

		#endregion Properties

		#region Constructors

		public LicenseClientRoleViewModel(MainViewModel mainViewModel, LicenseClientResourceViewModel parentViewModel, IEnumerable<CacheItem> licenseUsages, int role, int maxLicenseUnits, bool isMultiRoleMode)
		{
			this.MainViewModel = mainViewModel;
			this.ParentViewModel = parentViewModel;
			this.Role = role;
			this.MaxLicenseUnits = maxLicenseUnits;
			this.IsMultiRoleMode = isMultiRoleMode;

			this.Update(licenseUsages);
		}

		#endregion Constructors

		#region Methods

		public void Update(IEnumerable<CacheItem> licenseUsages)
		{
			int idx = 0;
			foreach (var licenseUsage in licenseUsages)
			{
				// Current entries whose key sorts before the incoming item are not in the new
				// data, so they are removed.
				while (idx < LicenseInstances.Count && CompareToLicenseInstance(LicenseInstances[idx], licenseUsage) < 0)
				{
					LicenseInstances.RemoveAt(idx);
				}

				if (idx < LicenseInstances.Count && CompareToLicenseInstance(LicenseInstances[idx], licenseUsage) == 0)
				{
					// A key match with a different usage mode for users gets a new view model
					// instead of an update, because UsageType is set only in the entry's
					// constructor.
					if (IsSameLicenseInstance(LicenseInstances[idx], licenseUsage))
					{
						LicenseInstances[idx++].Update(licenseUsage);
					}
					else
					{
						LicenseInstances[idx++] = new LicenseClientInstanceViewModel(this.MainViewModel, this, licenseUsage);
					}
				}
				else
				{
					// Example with user indexes [0,2,3] and incoming weights [1,2]: 0 is removed,
					// 1 is inserted before 2, 2 is updated, and 3 is removed by the trailing loop,
					// leaving [1,2].
					LicenseInstances.Insert(idx++, new LicenseClientInstanceViewModel(this.MainViewModel, this, licenseUsage));
				}
			}

			// Entries left after the last incoming item have no counterpart and are removed.
			while (idx < LicenseInstances.Count)
			{
				LicenseInstances.RemoveAt(idx);
			}
		}

		[System.Diagnostics.Conditional("DEBUG")]
		public void TraceDump()
		{
			System.Diagnostics.Trace.WriteLine($"{this.GetType().Name} ID:{this.ID} Role:{this.Role}");

			foreach (var licenseInstanceD in this.LicenseInstances)
			{
				System.Diagnostics.Trace.IndentLevel++;

				System.Diagnostics.Trace.IndentLevel--;
			}
		}

		#endregion Methods

		#region Internal methods

		/// <summary>
		/// Non-user entries compare by URL, ignoring case, with null treated as an empty string;
		/// user entries compare Index with Weight.
		/// </summary>
		private int CompareToLicenseInstance(LicenseClientInstanceViewModel vm, CacheItem lu)
		{
			return
				(
					this.ParentViewModel.ResourceType != LicenseResourceType.User
					? string.Compare(vm.LicenseResourceUnitUrl ?? "", lu.Tag ?? "", ignoreCase: true)
					: vm.Index.CompareTo(lu.Weight)
				);
		}

		/// <summary>
		/// For non-user resources a key match is always enough; users also need the same mode.
		/// </summary>
		private bool IsSameLicenseInstance(LicenseClientInstanceViewModel vm, CacheItem lu)
		{
			return
				(
					this.ParentViewModel.ResourceType != LicenseResourceType.User
					? true
					: vm.UsageType == lu.Mode
				);
		}

		#endregion Internal methods
	}
}
