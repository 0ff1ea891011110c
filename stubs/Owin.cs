// STAND-IN for OWIN, Microsoft.Owin, Microsoft.Owin.Security(.Cookies) and the Microsoft.Owin.Host.SystemWeb host,
// none of which the package registry here serves. Only the members this project calls. The host is an
// IHttpModule (Web.config, system.web/httpModules): it finds [assembly: OwinStartupAttribute] and calls the
// startup's Configuration once, keeps the per-request objects that Startup registers and disposes them at the
// end of the request, and does cookie sign-in with a FormsAuthentication-encrypted ticket.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web;
using System.Web.Security;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Microsoft.Owin.Security;
using Microsoft.Owin.Security.Cookies;

namespace Owin
{
    public interface IAppBuilder
    {
        void CreatePerOwinContext<T>(Func<T> createCallback) where T : class, IDisposable;
        void CreatePerOwinContext<T>(Func<IdentityFactoryOptions<T>, IOwinContext, T> createCallback) where T : class, IDisposable;
        void UseCookieAuthentication(CookieAuthenticationOptions options);
        void UseExternalSignInCookie(string externalAuthenticationType);
        void UseTwoFactorSignInCookie(string authenticationType, TimeSpan expires);
        void UseTwoFactorRememberBrowserCookie(string authenticationType);
    }
}

namespace Microsoft.Owin
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public class OwinStartupAttribute : Attribute
    {
        public OwinStartupAttribute(Type startupType) { StartupType = startupType; }
        public Type StartupType { get; private set; }
    }

    public struct PathString
    {
        public PathString(string value) { Value = value; }
        public string Value { get; private set; }
    }

    public interface IOwinContext
    {
        IAuthenticationManager Authentication { get; }
        T Get<T>();
        T GetUserManager<T>();
    }
}

namespace Microsoft.Owin.Security
{
    public interface IAuthenticationManager
    {
        void SignIn(params ClaimsIdentity[] identities);
        void SignOut(params string[] authenticationTypes);
    }
}

namespace Microsoft.Owin.Security.Cookies
{
    public class CookieAuthenticationOptions
    {
        public string AuthenticationType { get; set; }
        public PathString LoginPath { get; set; }
        public PathString LogoutPath { get; set; }
        public CookieAuthenticationProvider Provider { get; set; }
        /// <summary>
        /// This stub never reads SlidingExpiration, so a cookie keeps the expiry it was written
        /// with, whereas Katana's cookie middleware reissues it once more than half its lifetime
        /// has passed.
        /// </summary>
        public bool SlidingExpiration { get; set; }
        public TimeSpan ExpireTimeSpan { get; set; } = TimeSpan.FromDays(14);
        public string CookieName { get { return ".AspNet." + AuthenticationType; } }
    }

    public class CookieAuthenticationProvider
    {
        public Func<CookieValidateIdentityContext, Task> OnValidateIdentity { get; set; }
    }

    public class CookieValidateIdentityContext
    {
        public CookieValidateIdentityContext(IOwinContext context, ClaimsIdentity identity, DateTime issuedUtc)
        {
            OwinContext = context; Identity = identity; IssuedUtc = issuedUtc;
        }
        public IOwinContext OwinContext { get; private set; }
        public ClaimsIdentity Identity { get; private set; }
        public DateTime IssuedUtc { get; private set; }
        public bool Rejected { get; private set; }
        public bool Replaced { get; private set; }
        public void RejectIdentity() { Identity = null; Rejected = true; }
        public void ReplaceIdentity(ClaimsIdentity identity) { Identity = identity; Replaced = true; }
    }
}

namespace System.Web
{
    public static class HttpContextBaseExtensions
    {
        public static IOwinContext GetOwinContext(this HttpContextBase context)
        {
            return Microsoft.Owin.Host.SystemWeb.OwinHttpModule.ContextFor(context.ApplicationInstance.Context);
        }
    }
}

namespace Microsoft.Owin.Host.SystemWeb
{
    public class OwinHttpModule : IHttpModule
    {
        private static AppBuilder app;
        private static readonly object gate = new object();

        public void Init(HttpApplication application)
        {
            lock (gate)
            {
                if (app == null)
                {
                    var builder = new AppBuilder();
                    var attribute = System.Web.Compilation.BuildManager.GetReferencedAssemblies().Cast<Assembly>()
                        .Select(a => a.GetCustomAttribute<OwinStartupAttribute>()).First(a => a != null);
                    var startup = Activator.CreateInstance(attribute.StartupType);
                    attribute.StartupType.GetMethod("Configuration").Invoke(startup, new object[] { builder });
                    app = builder;
                }
            }
            application.AuthenticateRequest += (s, e) => app.Authenticate(ContextFor(((HttpApplication)s).Context));
            application.EndRequest += (s, e) => app.EndRequest(ContextFor(((HttpApplication)s).Context));
        }

        public void Dispose() { }

        internal static OwinContext ContextFor(HttpContext http)
        {
            var context = http.Items["owin.Context"] as OwinContext;
            if (context == null)
            {
                context = new OwinContext(app, http);
                http.Items["owin.Context"] = context;
            }
            return context;
        }
    }

    internal class AppBuilder : global::Owin.IAppBuilder
    {
        internal readonly Dictionary<Type, Func<IOwinContext, object>> Factories = new Dictionary<Type, Func<IOwinContext, object>>();
        internal readonly List<CookieAuthenticationOptions> Cookies = new List<CookieAuthenticationOptions>();

        public void CreatePerOwinContext<T>(Func<T> createCallback) where T : class, IDisposable
        {
            Factories[typeof(T)] = c => createCallback();
        }

        public void CreatePerOwinContext<T>(Func<IdentityFactoryOptions<T>, IOwinContext, T> createCallback) where T : class, IDisposable
        {
            // The options object is created empty, so its DataProtectionProvider stays null,
            // whereas Microsoft.AspNet.Identity.Owin fills it from the app's data protection
            // provider.
            Factories[typeof(T)] = c => createCallback(new IdentityFactoryOptions<T>(), c);
        }

        public void UseCookieAuthentication(CookieAuthenticationOptions options) { Cookies.Add(options); }

        public void UseExternalSignInCookie(string externalAuthenticationType)
        {
            Cookies.Add(new CookieAuthenticationOptions { AuthenticationType = externalAuthenticationType, ExpireTimeSpan = TimeSpan.FromMinutes(5) });
        }

        public void UseTwoFactorSignInCookie(string authenticationType, TimeSpan expires)
        {
            Cookies.Add(new CookieAuthenticationOptions { AuthenticationType = authenticationType, ExpireTimeSpan = expires });
        }

        public void UseTwoFactorRememberBrowserCookie(string authenticationType)
        {
            Cookies.Add(new CookieAuthenticationOptions { AuthenticationType = authenticationType });
        }

        /// <summary>The first cookie registered is the active one: it authenticates every request.</summary>
        internal void Authenticate(OwinContext context)
        {
            var options = Cookies.First();
            var ticket = context.ReadTicket(options);
            if (ticket == null) return;
            // Claims come back with type and value only, so value types and issuers are lost,
            // unlike Katana's ticket serializer, which keeps them.
            var identity = new ClaimsIdentity(ticket.UserData.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split('=')).Select(p => new Claim(Uri.UnescapeDataString(p[0]), Uri.UnescapeDataString(p[1]))),
                options.AuthenticationType, ClaimTypes.Name, ClaimTypes.Role);
            if (options.Provider != null && options.Provider.OnValidateIdentity != null)
            {
                var validation = new CookieValidateIdentityContext(context, identity, ticket.IssueDate.ToUniversalTime());
                options.Provider.OnValidateIdentity(validation).GetAwaiter().GetResult();
                if (validation.Rejected)
                {
                    context.SignOut(options.AuthenticationType);
                    return;
                }
                if (validation.Replaced)
                {
                    context.WriteTicket(options, validation.Identity, ticket.Expiration);
                }
                identity = validation.Identity;
            }
            context.Http.User = new ClaimsPrincipal(identity);
        }

        /// <summary>An [Authorize] refusal (401) goes to LoginPath with ReturnUrl; the per-request objects are disposed.</summary>
        internal void EndRequest(OwinContext context)
        {
            var response = context.Http.Response;
            var loginPath = Cookies.First().LoginPath.Value;
            if (response.StatusCode == 401 && loginPath != null)
            {
                response.ClearContent();
                response.StatusCode = 302;
                response.RedirectLocation = loginPath + "?ReturnUrl=" + HttpUtility.UrlEncode(context.Http.Request.RawUrl);
            }
            context.Dispose();
        }
    }

    internal class OwinContext : IOwinContext, IAuthenticationManager, IDisposable
    {
        private readonly AppBuilder app;
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        internal OwinContext(AppBuilder app, HttpContext http) { this.app = app; Http = http; }

        internal HttpContext Http { get; private set; }

        public IAuthenticationManager Authentication { get { return this; } }

        public T Get<T>()
        {
            object instance;
            if (!instances.TryGetValue(typeof(T), out instance))
            {
                // A type with no registered factory throws KeyNotFoundException here, where the
                // Identity Get extension returns null.
                instance = app.Factories[typeof(T)](this);
                instances[typeof(T)] = instance;
            }
            return (T)instance;
        }

        public T GetUserManager<T>() { return Get<T>(); }

        public void SignIn(params ClaimsIdentity[] identities)
        {
            foreach (var identity in identities)
            {
                // The cookie is written at once, and an identity whose AuthenticationType matches
                // no registered cookie throws InvalidOperationException, whereas Katana records
                // the grant, writes it as the response starts and ignores a type that no
                // middleware handles.
                var options = app.Cookies.First(c => c.AuthenticationType == identity.AuthenticationType);
                WriteTicket(options, identity, DateTime.Now.Add(options.ExpireTimeSpan));
            }
        }

        public void SignOut(params string[] authenticationTypes)
        {
            foreach (var options in app.Cookies.Where(c => authenticationTypes.Length == 0 || authenticationTypes.Contains(c.AuthenticationType)))
            {
                if (Http.Request.Cookies[options.CookieName] == null) continue;
                Http.Response.Cookies.Set(new HttpCookie(options.CookieName, "") { Expires = DateTime.Now.AddDays(-1), HttpOnly = true });
            }
        }

        internal void WriteTicket(CookieAuthenticationOptions options, ClaimsIdentity identity, DateTime expiration)
        {
            var data = string.Join("&", identity.Claims.Select(c => Uri.EscapeDataString(c.Type) + "=" + Uri.EscapeDataString(c.Value)));
            var ticket = new FormsAuthenticationTicket(1, identity.Name ?? "", DateTime.Now, expiration, false, data, "/");
            Http.Response.Cookies.Set(new HttpCookie(options.CookieName, FormsAuthentication.Encrypt(ticket)) { HttpOnly = true, Path = "/" });
        }

        internal FormsAuthenticationTicket ReadTicket(CookieAuthenticationOptions options)
        {
            var cookie = Http.Request.Cookies[options.CookieName];
            if (cookie == null || string.IsNullOrEmpty(cookie.Value)) return null;
            try
            {
                var ticket = FormsAuthentication.Decrypt(cookie.Value);
                return ticket == null || ticket.Expired ? null : ticket;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void Dispose()
        {
            foreach (var instance in instances.Values.OfType<IDisposable>().Reverse()) instance.Dispose();
            instances.Clear();
        }
    }
}
