using System.Security.Cryptography;
using System.Text;

namespace ElreZa.Migrations.MySql;

/// <summary>Base of the migrations: each derived class has its own Execute(Database); the helpers their rows need.</summary>
public abstract class Migration
{
	private const string Characters = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

	/// <summary>length random letters and digits (fills a CHAR(length) column).</summary>
	protected static string GetRandomString(int length) =>
		RandomNumberGenerator.GetString(Characters, length);

	/// <summary>The SHA-512 of the UTF-8 text, as 128 lower-case hex digits.</summary>
	protected static string Sha512(string text) =>
		Convert.ToHexStringLower(SHA512.HashData(Encoding.UTF8.GetBytes(text)));
}
