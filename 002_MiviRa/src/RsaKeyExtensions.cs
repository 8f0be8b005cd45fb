/*
 * Loads RSA key parameters from XML into an RSACryptoServiceProvider. The root element name is
 * checked first. Each child element whose name matches a parameter is Base64-decoded into that
 * field, and all collected parameters are imported in one call.
 */
using System;
using System.Security.Cryptography;
using System.Xml;

public static class RsaKeyExtensions
{
    /// <summary>
    /// RSA declares an instance FromXmlString(string), and instance methods take precedence over
    /// extensions. So rsa.FromXmlString(xml) calls that method, and this one runs only when called
    /// as RsaKeyExtensions.FromXmlString(rsa, xml).
    /// </summary>
    public static void FromXmlString(this RSACryptoServiceProvider rsa, string xml)
    {
        System.Security.Cryptography.RSAParameters parameters = default(System.Security.Cryptography.RSAParameters);
        System.Xml.XmlDocument document = new System.Xml.XmlDocument();
        document.LoadXml(xml);

        if (!document.DocumentElement.Name.Equals(StringTable.egc(39925)))
        {
            throw new System.Exception(StringTable.egc(39843));
        }

        foreach (System.Xml.XmlNode node in document.DocumentElement.ChildNodes)
        {
            // Names are compared case-sensitively. Unknown elements are ignored, a repeated
            // element overwrites the earlier value, and bad Base64 throws FormatException.
            string name = node.Name;
            if (name == StringTable.egc(39929))
            {
                parameters.Modulus = System.Convert.FromBase64String(node.InnerText);
            }
            else if (name == StringTable.egc(39809))
            {
                parameters.Exponent = System.Convert.FromBase64String(node.InnerText);
            }
            else if (name == "P")
            {
                parameters.P = System.Convert.FromBase64String(node.InnerText);
            }
            else if (name == "Q")
            {
                parameters.Q = System.Convert.FromBase64String(node.InnerText);
            }
            else if (name == StringTable.egc(39833))
            {
                parameters.DP = System.Convert.FromBase64String(node.InnerText);
            }
            else if (name == StringTable.egc(39846))
            {
                parameters.DQ = System.Convert.FromBase64String(node.InnerText);
            }
            else if (name == StringTable.egc(39826))
            {
                parameters.InverseQ = System.Convert.FromBase64String(node.InnerText);
            }
            else if (name == "D")
            {
                parameters.D = System.Convert.FromBase64String(node.InnerText);
            }
        }

        // Parameters missing from the XML stay null. With only modulus and exponent present, the
        // import gives a public-only key.
        rsa.ImportParameters(parameters);
    }
}
