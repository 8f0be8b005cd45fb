using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace PellaRix
{
    public class ProductRulesProvider : IProductRuleLoader
    {
        // Map of ProductID to its ProductRules.
        Dictionary<int, RuleSet> _ProductRulesByProductId = new Dictionary<int, RuleSet>();

        RuleSet? _EmptyProductRules = new RuleSet(null, null);

        string? _CategoryId;
        string? _OemId;
        string? _VersionId;

        public bool InitializeFromFile(String filePath, string categoryId, string oemId, string versionId)
        {
            var result = false;

            this._CategoryId = categoryId;
            this._OemId = oemId;
            this._VersionId = versionId;

            if (File.Exists(filePath))
            {
                try
                {
                    var configFileContent = SignedPayloadVerifier.VerifySignedData(File.ReadAllBytes(filePath), "<RSAKeyValue><Modulus>vYeOo7nj2n9IFqEnvqHBPTsYfT2Z3V0/KkIX1n4Ke7RySajHc0ixKesPAbo0qfJzARU6+iqy/iMng+2oTT0eQgIYCfbsJFoA+OEGry1l6YUR/lXgBrUMM68vvgOh9C2X2DJ7Ho+aqESdjBr6T1yMFUq3M5AtgGZErsTKfyrIp6uHVkdxcaQH6g2cOh14tKab8MM9Re7urCovZhyTSAADJcBpmDwggqdPwt08XdW2OwzpNToI08Wh5MvcjxyTlhFUIGYbQwIooAc6nnYij3cJRt0hWn4NOcZBMFSUkpnF2EfzpF85SppMDh4zWuK/FT7X/eAhmg31OaM6Ch7fEdhuOQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>");
                    SignedPayloadVerifier.ApplyMasks(configFileContent, configFileContent, configFileContent.Length, true);

                    var configTempaltesJsonObject = new ConfigNode(JObject.Parse(System.Text.Encoding.UTF8.GetString(configFileContent)));
                    IEnumerable<ConfigNode> customerMachineConfigList = configTempaltesJsonObject.GetJSONArray("Templates");

                    var validConfigTemplateList = customerMachineConfigList.Where(t1 => IsConfigTemplateValidForCurrentProduct(t1));

                    var defaultCongifTemplateSettings = validConfigTemplateList.Where(t2 => (t2.GetString("Scope.ProductID", "")!) == "#ALL#")
                        .FirstOrDefault()?.GetChildNode("Settings");
                    _EmptyProductRules = new RuleSet(new ConfigNode(new JObject()), defaultCongifTemplateSettings);

                    foreach (var customerMachineConfig in validConfigTemplateList)
                    {
                        var settings = customerMachineConfig.GetChildNode("Settings");
                        if (!settings.IsEmpty)
                        {
                            var productIdsAsCsvString = customerMachineConfig.GetString("Scope.ProductID", "");
                            var productIdArray = !string.IsNullOrWhiteSpace(productIdsAsCsvString) ? productIdsAsCsvString!.Split(',') : [];
                            foreach (var productIdAsString in productIdArray)
                            {
                                if (Int32.TryParse(productIdAsString, out var productId))
                                {
                                    _ProductRulesByProductId[productId] = new RuleSet(settings, defaultCongifTemplateSettings);
                                }
                            }
                        }
                    }

                    result = _ProductRulesByProductId.Count > 0 || defaultCongifTemplateSettings != null;
                }
                catch (Exception)
                {
#if FENRITOR_DEBUG
                    throw;
#endif
                }
            }

            return result;
        }

        bool IsConfigTemplateValidForCurrentProduct(ConfigNode configTemplate)
        {
            var filterCateoryIds = configTemplate.GetString("Scope.CategoryID", "")!;
            var filterOemIds = configTemplate.GetString("Scope.OemID", "")!;
            var filterVersionIds = configTemplate.GetString("Scope.Version", "")!;

            var filterCateoryIdArray = !string.IsNullOrWhiteSpace(filterCateoryIds) ? filterCateoryIds!.Split(',') : [];
            var filterOemIdArray = !string.IsNullOrWhiteSpace(filterOemIds) ? filterOemIds!.Split(',') : [];
            var filterVersionIdArray = !string.IsNullOrWhiteSpace(filterVersionIds) ? filterVersionIds!.Split(',') : [];

            if (filterCateoryIdArray.Length != 0 && !filterCateoryIdArray.Contains(_CategoryId))
                return false;

            if (filterOemIdArray.Length != 0 && !filterOemIdArray.Contains(_OemId))
                return false;

            if (filterVersionIdArray.Length != 0 && !filterVersionIdArray.Contains(_VersionId))
                return false;

            return true;
        }


        public IProductRules GetProductRules(int reference)
        {
            return _ProductRulesByProductId.TryGetValue(reference, out var rules) ? rules : _EmptyProductRules!;
        }
    }
}
