using System.Windows.Data;

namespace MiviRa
{
    public partial class TimeSpanToSecondsConverter : IValueConverter
    {
    }
}
