using tormeRia.Models;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.Owin;
using Microsoft.Owin;
using Owin;

[assembly: OwinStartupAttribute(typeof(tormeRia.Startup))]
namespace tormeRia
{
    /// <summary>
    /// OWIN entry point, selected by the OwinStartup assembly attribute above.
    /// </summary>
    public class Startup
    {
        /// <summary>
        /// Order matters: the per-request factories must be registered before the cookie
        /// middleware, because the stamp validator resolves ApplicationUserManager from the
        /// context.
        /// </summary>
        public void ConfigureAuth(IAppBuilder app)
        {
            // Configure the db context, user manager and signin manager to use a single instance per request
            app.CreatePerOwinContext(ApplicationDbContext.Create);
            // The user manager needs the db context already in the OWIN context, so it is
            // registered after ApplicationDbContext.
            app.CreatePerOwinContext<ApplicationUserManager>(ApplicationUserManager.Create);
            app.CreatePerOwinContext<ApplicationSignInManager>(ApplicationSignInManager.Create);

            // Enable the application to use a cookie to store information for the signed in user
            // and to use a cookie to temporarily store information about a user logging in with a third party login provider
            // Configure the sign in cookie
            app.UseCookieAuthentication(new Microsoft.Owin.Security.Cookies.CookieAuthenticationOptions
            {
                AuthenticationType = "ApplicationCookie",
                LoginPath = new Microsoft.Owin.PathString("/Account/Login"),
                LogoutPath = new Microsoft.Owin.PathString("/CP/Home/SignOut"),
                Provider = new Microsoft.Owin.Security.Cookies.CookieAuthenticationProvider
                {
                    // Enables the application to validate the security stamp when the user logs in.
                    // This is a security feature which is used when you change a password or add an external login to your account.  
                    OnValidateIdentity = SecurityStampValidator.OnValidateIdentity<ApplicationUserManager, ApplicationUser>(
                        validateInterval: System.TimeSpan.FromMinutes(30),
                        regenerateIdentity: (manager, user) => user.GenerateUserIdentityAsync(manager))
                },
                SlidingExpiration = false,
                ExpireTimeSpan = System.TimeSpan.FromMinutes(30.0)


            });            
            // Without sliding expiration, the cookie above ends exactly 30 minutes after sign-in,
            // even for active users. The security stamp is also re-checked at most every 30
            // minutes, so a password change can take up to that long to sign out other sessions.
            // The cookie that holds the pending two-factor state lasts 2 days.
            app.UseExternalSignInCookie(DefaultAuthenticationTypes.ExternalCookie);

            // Enables the application to temporarily store user information when they are verifying the second factor in the two-factor authentication process.
            app.UseTwoFactorSignInCookie(DefaultAuthenticationTypes.TwoFactorCookie, System.TimeSpan.FromDays(2));

            // Enables the application to remember the second login verification factor such as phone or email.
            // Once you check this option, your second step of verification during the login process will be remembered on the device where you logged in from.
            // This is similar to the RememberMe option when you log in.
            app.UseTwoFactorRememberBrowserCookie(DefaultAuthenticationTypes.TwoFactorRememberBrowserCookie);
        }

        /// <summary>
        /// Called by OWIN once at application start.
        /// </summary>
        public void Configuration(IAppBuilder app)
        {
            ConfigureAuth(app);
        }
    }
}
