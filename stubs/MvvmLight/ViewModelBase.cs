// Stand-in for GalaSoft.MvvmLight.ViewModelBase (MvvmLight is not served): the members the monitor
// calls, handed on to CommunityToolkit.Mvvm's ObservableObject.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;

namespace GalaSoft.MvvmLight
{
    public abstract class ViewModelBase : ObservableObject
    {
        /// <summary>True inside a designer (Visual Studio, Blend), never in the running program.</summary>
        public static bool IsInDesignModeStatic
        {
            get
            {
                var entry = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Name ?? "";
                return entry.Contains("XDesProc") || entry.Contains("Blend") || entry.Contains("WpfSurface");
            }
        }

        public virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}
