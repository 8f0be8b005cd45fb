/*
 * Mutable holder for one certificate that callers can set or replace.
 */
using System.Security.Cryptography.X509Certificates;

public class CertificateHolder
{
    #region Свойства

    public X509Certificate2 Certificate { get; set; }

    #endregion
}
