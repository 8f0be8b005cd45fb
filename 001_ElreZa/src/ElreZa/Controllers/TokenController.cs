/*
 * Exchanges a posted passcode for a signed JWT. CreateToken asks Authenticate which user group the
 * passcode belongs to, and for any group other than "None" BuildToken returns an HMAC-SHA256 token
 * carrying that group as its "usergroup" claim.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using ElreZa.Models.Security;

namespace ElreZa.Controllers
{
	[Route("api1/token")]
	[ApiController]
	public class TokenController : ControllerBase
	{
		private readonly byte[] _key;
		private readonly IConfiguration _Config;

		public TokenController(IConfiguration config)
		{
			_Config = config;
            _key = Encoding.ASCII.GetBytes(_Config["Jwt:Key"]);
		}

		[AllowAnonymous]
		[HttpPost]
		public IActionResult CreateToken([FromBody] LoginModel login)
		{
			// Starts as 401 so that a "None" result returns no token.
			IActionResult response = Unauthorized();
            string usergroup = this.Authenticate(login.Passcode);

            if (usergroup != "None")
			{
				var tokenString = BuildToken(usergroup);

				response = Ok(new TokenResponse { Token = tokenString });
			}

			return response;
		}

        protected string Authenticate(string passcode)
		{
            if (passcode == null)
            {
                return "None";
            }
            // Checked in order, so if both configured passcodes are equal the caller gets
            // "LicenseClient".
            if (passcode == _Config["Passcodes:LicenseClient"])
            {
                return "LicenseClient";
            }
            if (passcode == _Config["Passcodes:Controller"])
            {
                return "Controller";
            }

            return "None";
		}

		protected string BuildToken(string userGroup)
		{
			var key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_Config["Jwt:Key"]));

			var credentials = new SigningCredentials(key, SecurityAlgorithms.HmacSha256);

			// The issuer value fills both issuer and audience, and notBefore is null, so the token
			// is valid from issue for 24 hours.
			var token = new JwtSecurityToken(
				_Config["Jwt:Issuer"],
				_Config["Jwt:Issuer"],
				new[] {
					new Claim("usergroup", userGroup),

				},

				null, expires: DateTime.Now.AddHours(24), credentials);

			return new JwtSecurityTokenHandler().WriteToken(token);
		}
	}
}
