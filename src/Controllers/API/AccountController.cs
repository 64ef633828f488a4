/*
 * Serves the account endpoints of the web API: password change, session keep-alive, device check,
 * sign-in and sign-out. Session state lives in TelnotraMembershipManager, which keeps the current
 * passport between requests, so SignIn must succeed before ChangePassword, KeepAlive or SignOut
 * have a session to act on. The anonymous actions log any exception and rethrow it unchanged.
 */
using System;
using System.Web.Http;
using Nyx.DataLibrary;
using Nyx.Entities;
using Nyx.Models;
using Telnotra.DataLibrary;
using Telnotra.Entities;
using Telnotra.Entities.Views;
using Telnotra.Log;
using Telnotra.Mail;
using Telnotra.Security;
using WebMatrix.WebData;
using Telnotra.Exceptions;
using Nyx.Configuration;
using Telnotra;
using Nyx.Properties;

namespace Nyx.Controllers.API
{
    public class AccountController : ApiController
    {
        [HttpPost]
        [TelnotraAuthorizeAPI]
        [ActionName("ChangePassword")]
        public bool ChangePassword(ChangePasswordModel cambio)
        {
            TelnotraPassport zp = TelnotraMembershipManager.GetCurrentPassport();

            // Without a valid current passport no change is attempted and false is returned.
            if (zp != null && zp.IsValid)
                return TelnotraMembershipManager.ChangePassword(zp, cambio.OldPassword, cambio.NewPassword);

            return false;
        }

        [HttpGet]
        [TelnotraAuthorizeAPI]
        [ActionName("KeepAlive")]
        public bool KeepAlive()
        {
            return TelnotraMembershipManager.Touch();
        }

        /// <summary>
        /// Returns true as soon as the posted model can be read; a null model makes the property
        /// read throw, and that exception is logged and rethrown.
        /// </summary>
        [HttpPost, ActionName("CheckDevice"), AllowAnonymous]
        public bool CheckDevice(DeviceModel device)
        {
            try
            {
                var hash = device.Hash;

                return true;
            }
            catch (Exception ex)
            {
                LogManager.Log(ex);
                throw;
            }
        }

        [HttpPost, ActionName("SignIn"), AllowAnonymous]
        public bool SignIn(LoginModel account)
        {
            try
            {
                var empleado = BMPersonal.ObtenerEmpleadoPorLogin(account.UserName);

                // An unknown login gives false rather than an exception.
                if (empleado == null) return false;

                var uId = empleado.Id;

                bool puedeAcceso = false;

                // Employees without external access must sign in from a device registered with
                // ACTIVO status; a null device key is replaced by a fixed string before the
                // lookup. Employees with external access skip the check and keep puedeAcceso
                // false.
                if (!empleado.ExternalAccess)
                    puedeAcceso = (BMPersonal.ObtenerDispositivoPorClaveStatus(account.Device ?? "Err", Entities.Status.ACTIVO) != null);

                // A blocked device ends in an exception instead of false, so it reaches the client
                // through the catch below as an error.
                if (!empleado.ExternalAccess && !puedeAcceso)
                    throw new TelnotraSecurityException(Resources.DispositivoNoAcceso);

                // With RememberMe the passport lasts Globals.NumberDaysForPassport days; otherwise
                // 0 is passed.
                var telnotraPassport = TelnotraMembershipManager.SignIn(account.UserName, account.Password, (account.RememberMe) ? Globals.NumberDaysForPassport : 0, uId);
                bool isValidPassport = (telnotraPassport != null && telnotraPassport.IsValid);

                return isValidPassport;
            }
            catch (Exception ex)
            {
                LogManager.Log(ex);
                throw;
            }
        }

        [HttpGet]
        [TelnotraAuthorizeAPI]
        [ActionName("SignOut")]
        public void SignOut()
        {
            TelnotraMembershipManager.SignOut();
        }
    }
}
