/*
 * Plain data holder with a single settable Token string property.
 */
namespace ElreZa.Models.Security
{
    public class TokenResponse
    {
        public string Token { get; set; }
    }
}
