/*
 * Defines the initialization states of a view model, valued 0 to 2.
 */
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JaldeVik;
using PellaRix;

namespace MiviRa
{
    public enum NspProductConfigurationViewModelStatus
    {
        Uninitialized,
        Initializing,
        Initialized,
        /// <summary>
        /// Alias of Uninitialized, so both share the value 0.
        /// </summary>
        Undefined = Uninitialized
    }
}
