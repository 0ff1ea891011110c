/*
 * Checks that an anonymous request for the dashboard redirects to login with the dashboard as
 * ReturnUrl.
 */
using Xunit;

namespace CP.Tests
{
    public class SiteTests
    {
        [Fact]
        public void AnonymousDashboardGoesToLogin()
        {
            var site = new Site();
            site.Get("/CP/Home/dashboard");
            Assert.Equal("/Account/Login?ReturnUrl=%2fCP%2fHome%2fdashboard", site.Location);
        }
    }
}
