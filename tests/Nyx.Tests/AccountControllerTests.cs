/*
 * Tests the account API controller's sign-in, keep-alive, sign-out and password change against
 * simulated requests from the Web helper. Each test makes its own employee with Web.NuevoEmpleado,
 * then calls Web.Request or Web.SignIn before the controller, so that HttpContext.Current and its
 * response cookies exist when the controller runs. Login builds the LoginModel; its defaults are a
 * valid sign-in for a new employee. Authorization is checked apart from the action through
 * Web.Authorize, which returns null when the action is allowed and a response carrying a status
 * code when it is refused.
 */
using System;
using System.Net;
using System.Web;
using Nyx.Controllers.API;
using Nyx.Models;
using Nyx.Properties;
using Telnotra.Security;
using Xunit;

namespace Nyx.Tests
{
    public class AccountControllerTests
    {
        /// <summary>
        /// "secreto" is the password that new employees sign in with, and
        /// ChangePassword_RightOldPassword also uses it as the old password, so changing this
        /// default breaks several tests.
        /// </summary>
        static LoginModel Login(string login, string password = "secreto", string device = Web.Dispositivo, bool remember = false)
        {
            return new LoginModel { UserName = login, Password = password, Device = device, RememberMe = remember };
        }

        [Fact]
        public void SignIn_FromRegisteredDevice_GivesTrueAndThePassportCookie()
        {
            var login = Web.NuevoEmpleado();
            // The fresh request provides HttpContext.Current; its Response.Cookies is read after
            // SignIn to find the passport cookie.
            Web.Request();
            Assert.True(new AccountController().SignIn(Login(login)));
            var cookie = HttpContext.Current.Response.Cookies[TelnotraMembershipManager.CookieName];
            Assert.False(string.IsNullOrEmpty(cookie.Value));
            // Expires left at DateTime.MinValue means no expiry was set, so without RememberMe the
            // passport cookie lasts only for the browser session.
            Assert.Equal(DateTime.MinValue, cookie.Expires);
        }

        [Fact]
        public void SignIn_WrongPasswordOrUnknownLogin_GivesFalse()
        {
            var login = Web.NuevoEmpleado();
            Web.Request();
            Assert.False(new AccountController().SignIn(Login(login, "otra")));
            // An unknown login gives false, just as a wrong password does, rather than throwing.
            Assert.False(new AccountController().SignIn(Login("nadie")));
        }

        [Fact]
        public void SignIn_UnknownDevice_IsRefusedUnlessExternalAccess()
        {
            Web.Request();
            // A device other than Web.Dispositivo makes SignIn throw rather than return false, and
            // the message is the DispositivoNoAcceso resource text.
            var ex = Assert.Throws<TelnotraSecurityException>(() => new AccountController().SignIn(Login(Web.NuevoEmpleado(), device: "otro")));
            Assert.Equal(Resources.DispositivoNoAcceso, ex.Message);
            // A null device is refused the same way as an unknown one.
            Assert.Throws<TelnotraSecurityException>(() => new AccountController().SignIn(Login(Web.NuevoEmpleado(), device: null)));
            // An employee made with NuevoEmpleado(true) signs in from the same unknown device, so
            // that argument is what lifts the device check.
            Assert.True(new AccountController().SignIn(Login(Web.NuevoEmpleado(true), device: "otro")));
        }

        [Fact]
        public void SignIn_RememberMe_LastsTheConfiguredDays()
        {
            var login = Web.NuevoEmpleado();
            Web.Request();
            Assert.True(new AccountController().SignIn(Login(login, remember: true)));
            var cookie = HttpContext.Current.Response.Cookies[TelnotraMembershipManager.CookieName];
            // With RememberMe the cookie expires about 7 days ahead. The one-minute margin on each
            // side covers the time between SignIn and this line. If the configured number of days
            // changes, the 7 here must change with it.
            Assert.InRange(cookie.Expires, DateTime.Now.AddDays(7).AddMinutes(-1), DateTime.Now.AddDays(7).AddMinutes(1));
        }

        [Fact]
        public void KeepAlive_ThenSignOut_RefusesTheSamePassport()
        {
            // The token Web.SignIn returns is given to the later Web.Request, so the same passport
            // is presented again after SignOut.
            var token = Web.SignIn();
            // Null means KeepAlive passes authorization while the passport is live.
            Assert.Null(Web.Authorize<AccountController>("KeepAlive"));
            Assert.True(new AccountController().KeepAlive());
            new AccountController().SignOut();
            // The old token is refused with 401 and KeepAlive returns false, so SignOut ends the
            // passport itself and not only the cookie.
            Web.Request("http://localhost/", token);
            Assert.Equal(HttpStatusCode.Unauthorized, Web.Authorize<AccountController>("KeepAlive").StatusCode);
            Assert.False(new AccountController().KeepAlive());
        }

        [Fact]
        public void ChangePassword_RightOldPassword_NewOneSignsIn()
        {
            var login = Web.NuevoEmpleado();
            Web.SignIn(login);
            // A wrong old password returns false and leaves the password alone, which is why the
            // next call still succeeds with "secreto".
            Assert.False(new AccountController().ChangePassword(new ChangePasswordModel { OldPassword = "mala", NewPassword = "nueva" }));
            Assert.True(new AccountController().ChangePassword(new ChangePasswordModel { OldPassword = "secreto", NewPassword = "nueva" }));
            // A fresh request carries no passport, so the sign-ins below check only the stored
            // password: the old one now fails and the new one works.
            Web.Request();
            Assert.False(new AccountController().SignIn(Login(login)));
            Assert.True(new AccountController().SignIn(Login(login, "nueva")));
        }

        [Fact]
        public void ChangePassword_WithoutPassport_GivesFalse()
        {
            Web.Request();
            // With no passport the action returns false and authorization also answers 401, so
            // each layer refuses on its own.
            Assert.False(new AccountController().ChangePassword(new ChangePasswordModel { OldPassword = "secreto", NewPassword = "nueva" }));
            Assert.Equal(HttpStatusCode.Unauthorized, Web.Authorize<AccountController>("ChangePassword").StatusCode);
        }

        [Fact]
        public void CheckDevice_IsAnonymousAndAccepted()
        {
            Web.Request();
            // CheckDevice passes authorization without a passport and accepts an arbitrary hash.
            Assert.Null(Web.Authorize<AccountController>("CheckDevice"));
            Assert.True(new AccountController().CheckDevice(new DeviceModel { Hash = "abc" }));
        }
    }
}
