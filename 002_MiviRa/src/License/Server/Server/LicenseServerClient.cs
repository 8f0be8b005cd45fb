/*
 * Client for a license server's REST API. Each endpoint method builds a relative api1 path and
 * calls SendRequest, which calls SendWithRetry, which calls SendHttpRequest. SendHttpRequest masks
 * and Base64-encodes the JSON body, reverses that on the response, and stores the HTTP status in
 * m_httpCode. SendWithRetry walks the ports and protocols held in LicenseClientSettings and saves
 * whichever worked. SendRequest reads m_httpCode to log in again once on 401 and to throw on any
 * other failure.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Net.Security;
using Newtonsoft.Json;
using System.Text;
using System.Runtime.CompilerServices;
using PellaRix;
using AlviTro;
using CalviVia;
using IxteNix;

/// <summary>
/// Web client for the license server. Request and response bodies are sent as masked, Base64 encoded JSON.
/// </summary>
public class LicenseServerClient
{
    /// <summary>
    /// Body of the POST to api1/token; its Passcode comes from Settings.Passcode.
    /// </summary>
    public class LoginModel
    {
        public string Passcode { get; set; }
    }

    /// <summary>
    /// Response of api1/token; SendRequest copies its Token into Settings.Token, which
    /// SendHttpRequest then sends as a Bearer header.
    /// </summary>
    public class TokenResponse
    {
        public string Token { get; set; }
    }

    private readonly LicenseClientSettings m_clientSettings;
    /// <summary>
    /// Status of the most recent request whose response body decoded; SendRequest reads it after
    /// each SendWithRetry call.
    /// </summary>
    private HttpStatusCode m_httpCode;

    public LicenseServerClient(LicenseClientSettings clientSettings)
    {
        m_clientSettings = clientSettings;
    }

    public LicenseClientSettings Settings
    {
        get { return m_clientSettings; }
    }

    public HttpStatusCode LastStatusCode
    {
        get { return m_httpCode; }
        protected set { m_httpCode = value; }
    }

    #region server

    /// <summary>
    /// Clears only the in-memory token; later requests go out without an Authorization header, and
    /// a 401 answer makes SendRequest log in again with the stored passcode.
    /// </summary>
    public void Logout()
    {
        Settings.Token = null;
    }

    public LicenseBundle2 GetLicenseInfo(bool system, bool dongle, bool legacy, bool web)
    {
        // Flags map by position: system to includeProviders, dongle to includeResources, legacy to
        // includeUsages, web to includeLocks; bool.ToString() writes them as True or False.
        return SendRequest<LicenseBundle2>(HttpMethod.Get, $"api1/server/information?includeProviders={system.ToString()}&includeResources={dongle.ToString()}&includeUsages={legacy.ToString()}&includeLocks={web.ToString()}");
    }

    public IEnumerable<ItemList> GetFeatureList(bool socket, bool rest, bool legacy)
    {
        return SendRequest<IEnumerable<ItemList>>(HttpMethod.Get, $"api1/licenses/providers?includeResources={socket.ToString()}&includeUsages={rest.ToString()}&includeLocks={legacy.ToString()}");
    }

    public ILicenseServerSettings GetLicenseServerSettings()
    {
        // Reads api1/server/defaultsettings, while GetDefaultServerSettings below reads
        // api1/server/settings.
        return SendRequest<LicenseServerSettings>(HttpMethod.Get, $"api1/server/defaultsettings");
    }
    public ILicenseServerSettings GetDefaultServerSettings()
    {
        return SendRequest<LicenseServerSettings>(HttpMethod.Get, $"api1/server/settings");
    }
    public void SetLicenseServerSettings(ILicenseServerSettings settings)
    {
        SendRequest<object>(HttpMethod.Put, $"api1/server/settings", settings);
    }

    public bool GetServerEnabled()
    {
        return SendRequest<bool>(HttpMethod.Get, $"api1/server/ignoredelay");
    }

    public void SetServerEnabled(bool allow)
    {
        SendRequest<object>(HttpMethod.Put, $"api1/server/ignoredelay?value={allow}");
    }

    public ILicenseProviderSettings GetProviderSettings()
    {
        return SendRequest<LicenseProviderSettings>(HttpMethod.Get, $"api1/licenses/providers/defaultsettings");
    }
    public ILicenseProviderSettings GetProviderSettingsByName(string id)
    {
        return SendRequest<LicenseProviderSettings>(HttpMethod.Get, $"api1/licenses/providers/{id}/settings");
    }
    public void SetProviderSettings(string id, ILicenseProviderSettings sccl)
    {
        SendRequest<object>(HttpMethod.Put, $"api1/licenses/providers/{id}/settings", sccl);
    }

    public void SetProviderOption(string id, bool mode)
    {
        // Only this method escapes id with Uri.EscapeDataString; the other id-taking methods
        // insert it into the path as given.
        SendRequest<object>(HttpMethod.Patch, $"api1/licenses/resources/{Uri.EscapeDataString(id)}/updatelicense?deepUpdate={mode}");
    }

    public void RestartServer()
    {
        SendRequest<object>(new HttpMethod(StringTable.egc(37422)), StringTable.egc(37416));
    }

    public ILicenseLegacyServerSettings GetLegacyServerSettings()
    {
        return SendRequest<LicenseLegacyServerSettings>(HttpMethod.Get, $"api1/legacyserver/defaultsettings");
    }
    public ILicenseLegacyServerSettings GetLegacyProviderSettings()
    {
        return SendRequest<LicenseLegacyServerSettings>(HttpMethod.Get, $"api1/legacyserver/settings");
    }
    public void SetLegacyServerSettings(ILicenseLegacyServerSettings sccl)
    {
        SendRequest<object>(HttpMethod.Put, $"api1/legacyserver/settings", sccl);
    }

    public void RegisterLicenseKey(string id)
    {
        SendRequest<object>(HttpMethod.Patch, $"api1/licenses/forcecheckin/{id}");
    }

    public bool IsLicenseValid()
    {
        return SendRequest<bool>(HttpMethod.Get, $"api1/server/extendedtoleranceeanbled");
    }
    public void SetLicenseFlag(string id, bool mode)
    {
        SendRequest<object>(HttpMethod.Patch, $"api1/licenses/setproperty/{id}/Returnable/{mode}");
    }
    #endregion

    // Function to execute requests with or without body, handling token refresh if needed
    public T SendRequest<T>(HttpMethod method, string url, object body = null)
    {
        T result = SendWithRetry<T>(method, url, body);

        // The token is fetched with SendWithRetry directly, not SendRequest, so a rejected
        // passcode throws here instead of recursing, and the original request is retried exactly
        // once with the new token.
        if (m_httpCode == HttpStatusCode.Unauthorized)
        {
            var res = SendWithRetry<TokenResponse>(HttpMethod.Post, "api1/token", new LoginModel { Passcode = Settings.Passcode });
            if (!HttpStatusCodeExtensions.IsSuccessStatusCode(LastStatusCode))
            {
                throw new Exception("server passcode seems to be not set or no longer valid");
            }
            Settings.Token = res.Token;
            result = SendWithRetry<T>(method, url, body);
        }
        // Any non-success code left after that, including a second 401, throws with the url and
        // the status name in the message.
        if (!HttpStatusCodeExtensions.IsSuccessStatusCode(m_httpCode))
        {
            throw new Exception($"cannot execute command \"{url}\", no login token and no|wrong passcode attached. Http result code\"{m_httpCode.ToString()}\"");
        }
        return result;
    }

    // Function to execute a request on the configured and the last used port, switching the protocol on failure
    public T SendWithRetry<T>(HttpMethod method, string url, object body = null)
    {
        // Example: ConfiguredPort 8443, PortNumberLastUsed 8080 and no saved protocol give
        // attempts https 8443, http 8443, https 8080, then rethrow; with a single port there are
        // two attempts, the second on the other protocol.
        int startPort = Settings.ConfiguredPort;
        int lastPort = Settings.PortNumberLastUsed;

        int portCount = (lastPort > 0 && lastPort != startPort) ? 2 : 1;
        string protocol = !string.IsNullOrEmpty(Settings.Protocol) ? Settings.Protocol : "https://";
        for (int portIndex = 0; portIndex < portCount; portIndex++)
        {
            int port = portIndex == 0 ? startPort : lastPort;
            for (int retryCount = 0; retryCount < 2; retryCount++)
            {
                string urlx = $"{protocol}{Settings.ServerConfig.ProductName}:{port}/" + url;
                try
                {
                    var r = SendHttpRequest<T>(method, urlx, body);
                    // A 401 or other error status does not make SendAsync throw, so it also lands
                    // here; port and protocol are saved before SendRequest inspects the status.
                    Settings.SaveLastPort(port);
                    Settings.SaveLastProtocol(protocol);
                    return r;

                }
                catch (HttpRequestException)
                {
                    // Only HttpRequestException leads to another attempt; other exception types
                    // leave at once.
                    if (portIndex == 1 || (portCount == 1 && retryCount == 1))
                    {
                        throw;
                    }
                }
                // The protocol flips after each failed attempt, so after two failures on the first
                // port it is back to its starting value for the second port.
                protocol = protocol == "https://" ? "http://" : "https://";
            }
        }
        return default;
    }

    // Function to send a single request with or without body and read the response
    public T SendHttpRequest<T>(HttpMethod method, string url, object body = null)
    {
        // Mask the body and encode it to Base64 if body is not null
        string base64EncodedBody = null;
        // Request body: JSON, UTF-8 bytes, masked into a same-sized buffer with the flag false,
        // then Base64; without a body no content is attached.
        if (body != null)
        {
            var serialized = JsonConvert.SerializeObject(body);
            var arrDecoded = Encoding.UTF8.GetBytes(serialized);
            // Create the output buffer.
            byte[] arrDecompress = new byte[arrDecoded.Length];

            // Check if the input buffer is empty.
            if (arrDecoded.Length != 0)
            {
                // Mask the input buffer.
                SignedPayloadVerifier.ApplyMasks(arrDecompress, arrDecoded, arrDecoded.Length, false);
            }

            base64EncodedBody = Convert.ToBase64String(arrDecompress);
        }

        using (var requestMessage = new HttpRequestMessage(method, url))
        {
            // A fresh handler and HttpClient are created and disposed for each request, with no
            // proxy; the certificate callback passes when there are no SSL policy errors or
            // LocalHostChecker.IsLocalUrl accepts the url.
            using var handler = new HttpClientHandler
            {
                UseProxy = false,
                ServerCertificateCustomValidationCallback = (message, cert, chain, sslPolicyErrors) => sslPolicyErrors == SslPolicyErrors.None || LocalHostChecker.IsLocalUrl(url) // Accept any certificate for localhost connections
            };

            // Add content type
            var content = base64EncodedBody != null ? new StringContent(base64EncodedBody, Encoding.UTF8, "application/json") : null;
            using var client = new HttpClient(handler);
            
            requestMessage.Headers.Add("Accept", "application/json");

                // Add authentication token 
                if (!string.IsNullOrEmpty(Settings.Token))
                {
                    // The token from SendRequest's login goes out as a Bearer header on every
                    // later request until Logout clears it.
                    requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Settings.Token);
                }

                requestMessage.Content = content;
            // Blocks on the send; GetResult rethrows the original exception rather than an
            // AggregateException, which lets SendWithRetry catch HttpRequestException.
            var response = client.SendAsync(requestMessage).GetAwaiter().GetResult();
            try
            {
                // Get the response from the server as base64
                var jsonImported = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                // The response body must be Base64 text; it is decoded and unmasked with the flag
                // true, the reverse of the request path, before JSON deserialization into T.
                var arrCompressed = Convert.FromBase64String(jsonImported);
                byte[] arrUncompressed = new byte[arrCompressed.Length];

                // Check if the input buffer is empty.
                if (arrCompressed.Length != 0)
                {
                    // Unmask the input buffer.
                    SignedPayloadVerifier.ApplyMasks(arrUncompressed, arrCompressed, arrCompressed.Length, true);
                }

                // Deserialize the response JSON into a T object
                var responseData = JsonConvert.DeserializeObject<T>(System.Text.Encoding.UTF8.GetString(arrUncompressed));
                // Assigned only after decoding and deserialization succeed, so an exception before
                // this line leaves m_httpCode from the previous request.
                m_httpCode = response.StatusCode;
                return responseData;
            }
            finally
            {
                if (response !=null)response.Dispose();
            }
        }
    }
}
