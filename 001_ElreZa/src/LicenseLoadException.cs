/*
 * Plain exception that carries only a message and has no licence error kind.
 */
using System;

public class LicenseLoadException : Exception
{
	public LicenseLoadException(string message)
	: base(message)
	{ }
}
