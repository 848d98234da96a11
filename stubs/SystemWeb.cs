// Stand-in for Microsoft.Owin.Host.SystemWeb (not served): runs the OWIN pipeline of the startup class
// that appSettings "owin:appStartup" names; what it leaves goes on to ASP.NET.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using AppFunc = System.Func<System.Collections.Generic.IDictionary<string, object>, System.Threading.Tasks.Task>;

namespace Microsoft.Owin.Host.SystemWeb
{
    public class OwinHttpModule : IHttpModule
    {
        /// <summary>
        /// Only the appSettings "owin:appStartup" type name is used, and it must be present; the
        /// SystemWeb host also finds a startup class through OwinStartupAttribute or a class named
        /// Startup.
        /// </summary>
        static readonly Lazy<AppFunc> Pipeline = new Lazy<AppFunc>(() =>
        {
            var builder = new Builder.AppBuilder();
            builder.Properties["host.AppName"] = HttpRuntime.AppDomainAppId;
            builder.Properties["builder.DefaultApp"] = (AppFunc)(env => Task.FromResult(env["systemweb.NotHandled"] = true));
            ((dynamic)Activator.CreateInstance(Type.GetType(ConfigurationManager.AppSettings["owin:appStartup"], true))).Configuration(builder);
            return (AppFunc)builder.Build(typeof(AppFunc));
        });

        public void Init(HttpApplication app)
        {
            app.AddOnBeginRequestAsync((sender, e, callback, state) =>
            {
                var task = Run(app.Context);
                task.ContinueWith(t => callback(t), TaskContinuationOptions.ExecuteSynchronously);
                return task;
            }, result => ((Task)result).Wait());
            // The pipeline's status and headers go before the first bytes.
            app.PreSendRequestHeaders += (sender, e) =>
            {
                if (!(app.Context.Items["owin.Environment"] is IDictionary<string, object> env))
                    return;
                if (env.TryGetValue("owin.ResponseStatusCode", out var status))
                    app.Response.StatusCode = (int)status;
                foreach (var header in (IDictionary<string, string[]>)env["owin.ResponseHeaders"])
                    foreach (var value in header.Value)
                        app.Response.AppendHeader(header.Key, value);
            };
        }

        public void Dispose() { }

        static async Task Run(HttpContext context)
        {
            var request = context.Request;
            var pathBase = request.ApplicationPath.TrimEnd('/');
            // owin.CallCancelled is always CancellationToken.None here, so it never fires when the
            // client disconnects, unlike the SystemWeb host, which cancels it on disconnect.
            var env = new Dictionary<string, object>
            {
                ["owin.RequestMethod"] = request.HttpMethod,
                ["owin.RequestScheme"] = request.Url.Scheme,
                ["owin.RequestPathBase"] = pathBase,
                ["owin.RequestPath"] = request.Path.Substring(pathBase.Length),
                ["owin.RequestQueryString"] = request.Url.Query.TrimStart('?'),
                ["owin.RequestHeaders"] = request.Headers.AllKeys.ToDictionary(k => k, request.Headers.GetValues, StringComparer.OrdinalIgnoreCase),
                ["owin.RequestBody"] = request.InputStream,
                ["owin.ResponseBody"] = context.Response.OutputStream,
                ["owin.ResponseHeaders"] = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase),
                ["owin.CallCancelled"] = CancellationToken.None,
                ["server.User"] = context.User,
            };
            context.Items["owin.Environment"] = env;
            context.Response.BufferOutput = false;
            await Pipeline.Value(env);
            if (env.ContainsKey("systemweb.NotHandled"))
                context.Response.BufferOutput = true;
            else
                context.ApplicationInstance.CompleteRequest();
        }
    }
}
