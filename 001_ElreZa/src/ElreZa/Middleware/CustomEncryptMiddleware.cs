/*
 * ASP.NET Core middleware that handles selected API paths in three steps. It replaces the request
 * body with its decoded form, runs the rest of the pipeline against an in-memory response buffer,
 * then encodes that buffer and writes it to the real response stream. Request text is
 * Base64-decoded and passed through ScrambleBuffer with true. Response text is passed through
 * ScrambleBuffer with false and then Base64-encoded. Other paths go straight to the next delegate
 * untouched.
 */
using Microsoft.AspNetCore.Http;

using System;

using System.IO;

using System.Text;

using System.Threading.Tasks;

namespace ElreZa.Middleware
{
    public class CustomEncryptMiddleware
    {
        private readonly RequestDelegate _Next;
        public CustomEncryptMiddleware(RequestDelegate next)
        {
            _Next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            try
            {
                if (NeedCrypt(context))
                {

                    // swap response stream to be able to read the response
                    var response = context.Response;
                    var originalBody = response.Body;
                    // The response body is swapped before the next delegate runs so that
                    // everything downstream writes is captured here instead of going to the
                    // client.
                    response.Body = new MemoryStream();

                    string sRequestEncrypted;
                    var requestReader = new StreamReader(context.Request.Body);
                    sRequestEncrypted = await requestReader.ReadToEndAsync();

                    string sRequestPlain = DecryptRequest(sRequestEncrypted);
                    //request will be set from body
                    var bytes = Encoding.UTF8.GetBytes(sRequestPlain);
                    MemoryStream stream = new MemoryStream(bytes);
                    context.Request.Body = stream;

                    await _Next(context);

                    // Downstream writes leave the buffer positioned at its end; without rewinding,
                    // ReadToEndAsync would return an empty string.
                    context.Response.Body.Seek(0, SeekOrigin.Begin);
                    string sResponsePlain;
                    var responseReader = new StreamReader(context.Response.Body);
                    sResponsePlain = await responseReader.ReadToEndAsync();
                    string sResponseEncrypted = EncryptResponse(sResponsePlain);

                    var responseb = Encoding.UTF8.GetBytes(sResponseEncrypted);

                    // Content-Length is set to the encoded byte count, which differs from the
                    // length of the plain response.
                    context.Response.Headers.ContentLength = responseb.Length;
                    var stream2 = new MemoryStream(responseb);
                    await stream2.CopyToAsync(originalBody);
                    context.Response.Body = originalBody;
                }
                else
                {
                    await _Next(context);

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected virtual bool NeedCrypt(HttpContext context)
        {
            //get all data in /api 
            //except /api/sharedresources and /api/server/test
            var path = context.Request.Path;
            // The legacy network admin settings path is excluded only as an exact match, so paths
            // below it are still processed. The other two exclusions cover whole subtrees, e.g.
            // /api1/sharedresources/x passes through unchanged.
            return (path.StartsWithSegments("/api1") && path != "/api1/legacyserver/networkadminsettings" && !path.StartsWithSegments("/api1/sharedresources") && !path.StartsWithSegments("/api1/server/test"));
        }

        protected virtual string DecryptRequest(string sRequestEncrypted)
        {
            byte[] encrypted = Convert.FromBase64String(sRequestEncrypted);
            byte[] encryptedBack = new byte[encrypted.Length];
            // The output buffer has the same length as the input, and ScrambleBuffer is skipped
            // for an empty body, so empty input yields an empty string.
            if (encrypted.Length > 0)
                SignedPayloadVerifier.ScrambleBuffer(encryptedBack, encrypted, encrypted.Length, true);
            return Encoding.UTF8.GetString(encryptedBack);
        }

        protected virtual string EncryptResponse(string sResponsePlain)
        {
            byte[] sResponsePlainB = Encoding.UTF8.GetBytes(sResponsePlain);
            byte[] sResponseCoded = new byte[sResponsePlainB.Length];
            if (sResponsePlainB.Length > 0)
                SignedPayloadVerifier.ScrambleBuffer(sResponseCoded, sResponsePlainB, sResponsePlainB.Length, false);
            return Convert.ToBase64String(sResponseCoded);
        }

    }
}
