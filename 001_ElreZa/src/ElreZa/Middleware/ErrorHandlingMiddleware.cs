/*
 * Wraps the rest of the pipeline and turns any exception it throws into a 500 response instead of
 * letting it escape.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Threading.Tasks;

namespace ElreZa.Middleware
{
    public class ErrorHandlingMiddleware
    {
        private readonly RequestDelegate next;

        public ErrorHandlingMiddleware(RequestDelegate next)
        {
            this.next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            try
            {
                await next(context);
            }
            catch (Exception ex)
            {
                await HandleExceptionAsync(context, ex);
            }
        }

        private static Task HandleExceptionAsync(HttpContext context, Exception ex)
        {
            var code = System.Net.HttpStatusCode.InternalServerError;
            context.Response.ContentType = "application/json";
            context.Response.StatusCode = (int)code;
            // The response is labelled JSON, but its body is an empty string, so the client gets
            // no error details.
            return context.Response.WriteAsync("");

        }
    }
}
