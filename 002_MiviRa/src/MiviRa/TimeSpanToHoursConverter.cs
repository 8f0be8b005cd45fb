using System.Windows.Data;

namespace MiviRa
{
    public partial class TimeSpanToHoursConverter : IValueConverter
    {

    }
}
