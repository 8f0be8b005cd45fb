using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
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
        Initialized
    }
}
