/*
 * ProductRulesProvider reads a rules file and passes its bytes, with an embedded RSA public key,
 * to SignedPayloadVerifier. It keeps the JSON templates whose scope matches the category, OEM and
 * version given to it, then serves one ProductRules per numeric product id. InitializeFromFile
 * must run first: it stores the three ids the template filter reads, builds the shared fallback
 * from the template scoped to #ALL#, and fills the per-product dictionary. GetProductRules answers
 * from that dictionary, or with the fallback for any id not in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;

namespace PellaRix
{
    public class ProductRulesProvider : ILicenseFileLoader
    {
        #region Fields

        /// <summary>
        /// A later template overwrites an earlier one for the same id. Nothing clears this
        /// dictionary, so a second InitializeFromFile call adds to the entries left by the first.
        /// </summary>
        private Dictionary<int, ProductRules> _ProductRulesByProductId = new Dictionary<int, ProductRules>();
        /// <summary>
        /// Until a load replaces it, this holds no rules at all, so every getter on it returns the
        /// caller's default.
        /// </summary>
        private ProductRules _EmptyProductRules = new ProductRules(null, null);
        private string _CategoryId;
        private string _OemId;
        private string _VersionId;

        #endregion

        #region Methods

        public bool InitializeFromFile(
            string filePath, string categoryId, string oemId, string versionId)
        {
            // Any failure in reading, verifying, decoding or parsing lands in the empty catch and
            // yields false. Fields assigned before the failure keep their new values.
            bool returnValue = false;
            this._CategoryId = categoryId;
            this._OemId = oemId;
            this._VersionId = versionId;
            if (File.Exists(filePath))
            {
                try
                {
                    /* - We actually validate the content of the license provider file here
                     */
                    byte[] licenseFileRawData = File.ReadAllBytes(filePath);
                    // The key is an RSA public key in the XML form that .NET's RSA.FromXmlString
                    // accepts. The file bytes and this key go to SignedPayloadVerifier, whose
                    // returned bytes are processed below.
                    byte[] payload = SignedPayloadVerifier.VerifyAndExtractPayload(licenseFileRawData,
                        "<RSAKeyValue><Modulus>vYeOo7nj2n9IFqEnvqHBPTsYfT2Z3V0/KkIX1n4Ke7RySajHc0ixKesPAbo0qfJzARU6+iqy/iMng+2oTT0eQgIYCfbsJFoA+OEGry1l6YUR/lXgBrUMM68vvgOh9C2X2DJ7Ho+aqESdjBr6T1yMFUq3M5AtgGZErsTKfyrIp6uHVkdxcaQH6g2cOh14tKab8MM9Re7urCovZhyTSAADJcBpmDwggqdPwt08XdW2OwzpNToI08Wh5MvcjxyTlhFUIGYbQwIooAc6nnYij3cJRt0hWn4NOcZBMFSUkpnF2EfzpF85SppMDh4zWuK/FT7X/eAhmg31OaM6Ch7fEdhuOQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");
                    // Source and destination are the same array, so the payload is changed in
                    // place before it is decoded as UTF-8 JSON.
                    SignedPayloadVerifier.ScrambleBuffer(payload, payload, payload.Length, true);
                    JsonWrapper productRulesJson = new JsonWrapper(JObject.Parse(Encoding.UTF8.GetString(payload)));
                    // Where is lazy, so the filter runs once for FirstOrDefault and again for the
                    // foreach. Both passes see the same stored ids.
                    IEnumerable<JsonWrapper> configTemplateValid = productRulesJson
                        .GetObjectList("Templates")
                        .Where(IsConfigTemplateValidForCurrentProduct);
                    // Only the first matching template whose ProductID is exactly #ALL# counts. If
                    // there is none, publicProductRules is null and the per-product rules get no
                    // shared fallback.
                    JsonWrapper publicProductRules = configTemplateValid
                        .FirstOrDefault(t => t.GetString(@"Scope.ProductID", @"") == @"#ALL#")
                        ?.GetObject("Settings");
                    this._EmptyProductRules = new ProductRules(new JsonWrapper(new JObject()), publicProductRules);
                    foreach (JsonWrapper configTemplateObject in configTemplateValid)
                    {
                        JsonWrapper eachProductRules = configTemplateObject.GetObject("Settings");
                        if (!eachProductRules.IsObject)
                        {
                            string eachProductIdList = configTemplateObject.GetString(@"Scope.ProductID", @"");
                            // Split does not trim, but int.TryParse with its default style allows
                            // surrounding spaces, so "12, 34" registers 12 and 34. Pieces such as
                            // #ALL# fail to parse and are skipped.
                            foreach (string eachProductId in !string.IsNullOrWhiteSpace(eachProductIdList) ? eachProductIdList.Split(',') : Array.Empty<string>())
                            {
                                if (int.TryParse(eachProductId, out int eachProductIdAsNumber))
                                {
                                    this._ProductRulesByProductId[eachProductIdAsNumber] =
                                        new ProductRules(eachProductRules, publicProductRules);
                                }
                            }
                        }
                    }
                    // A file that yields only the #ALL# settings still counts as success.
                    returnValue = this._ProductRulesByProductId.Count > 0
                        || publicProductRules != null;
                }
                catch (Exception)
                {
                }
            }
            return returnValue;
        }

        public IProductRules GetProductRules(int reference)
        {
            // Every unknown id receives the same shared _EmptyProductRules instance.
            if (!this._ProductRulesByProductId.TryGetValue(reference, out ProductRules rules))
            {
                rules = this._EmptyProductRules;
            }
            return rules;
        }

        private bool IsConfigTemplateValidForCurrentProduct(JsonWrapper configTemplate)
        {
            string configCategoryId = configTemplate.GetString(@"Scope.CategoryID", @"");
            string configOemId = configTemplate.GetString(@"Scope.OemID", @"");
            string configVersionId = configTemplate.GetString(@"Scope.Version", @"");
            string[] configCategoryIdArray = !string.IsNullOrWhiteSpace(configCategoryId) ? configCategoryId.Split(',') : Array.Empty<string>();
            string[] configOemIdArray = !string.IsNullOrWhiteSpace(configOemId) ? configOemId.Split(',') : Array.Empty<string>();
            string[] configVersionIdArray = !string.IsNullOrWhiteSpace(configVersionId) ? configVersionId.Split(',') : Array.Empty<string>();
            // A blank scope field places no restriction. Otherwise the stored id must equal one
            // comma-separated entry exactly, case-sensitive and untrimmed: "3,7" admits 7, but "3,
            // 7" does not, because its second entry is " 7".
            if (configCategoryIdArray.Length > 0 && !configCategoryIdArray.Contains(this._CategoryId))
            {
                return false;
            }
            if (configOemIdArray.Length > 0 && !configOemIdArray.Contains(this._OemId))
            {
                return false;
            }
            if (configVersionIdArray.Length > 0 && !configVersionIdArray.Contains(this._VersionId))
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
