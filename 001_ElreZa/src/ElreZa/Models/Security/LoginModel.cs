/*
 * Plain data holder with a single settable Passcode string property.
 */
namespace ElreZa.Models.Security
{
    public class LoginModel
    {
        public string Passcode { get; set; }
    }
}
