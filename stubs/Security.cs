// Stand-in for the Telnotra/Zeion security framework (one framework under two names): passwords
// stored hashed in the database, a passport row per sign-in carried by a cookie, and the MVC and
// Web API authorize attributes that let a request through only with a valid passport.
using System;
using System.Security.Cryptography;
using System.Web;
using MySqlConnector;
using Telnotra.Exceptions;
using static Telnotra.Connect.ZConnectGlobals;

namespace Telnotra.Security
{
    public class TelnotraPassport
    {
        public string Token { get; set; }
        public uint UserId { get; set; }
        public string Login { get; set; }
        /// <summary>0 = lasts for the browser session (sliding timeout).</summary>
        public int Dias { get; set; }
        public DateTime Expira { get; set; }
        public bool IsValid { get { return Expira > DateTime.Now; } }
    }

    /// <summary>Who queued a background task.</summary>
    public class TelnotraPrincipal
    {
        public TelnotraPassport Passport { get; set; }
    }

    public class TelnotraSecurityException : TelnotraException
    {
        public TelnotraSecurityException(string message) : base(message) { }
    }

    public static class TelnotraMembershipManager
    {
        public const string CookieName = ".TPASSPORT";
        /// <summary>Sliding timeout of a passport that lasts for the browser session.</summary>
        public const int SessionMinutes = 30;

        static int Execute(MySqlConnection cn, string sql, params object[] args)
        {
            using (var cmd = Comando(cn, sql, args))
                return cmd.ExecuteNonQuery();
        }

        static DateTime Expiry(int days)
        {
            return days > 0 ? DateTime.Now.AddDays(days) : DateTime.Now.AddMinutes(SessionMinutes);
        }

        public static string HashPassword(string password)
        {
            var salt = new byte[16];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(salt);
            using (var kdf = new Rfc2898DeriveBytes(password, salt, 10000))
                return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(kdf.GetBytes(32));
        }

        static bool VerifyPassword(MySqlConnection cn, string login, string password)
        {
            string stored;
            using (var cmd = new MySqlCommand("SELECT Password FROM Usuario WHERE Login = @p0", cn))
            {
                cmd.Parameters.AddWithValue("@p0", login);
                stored = cmd.ExecuteScalar() as string;
            }
            if (stored == null || password == null) return false;
            var parts = stored.Split(':');
            using (var kdf = new Rfc2898DeriveBytes(password, Convert.FromBase64String(parts[0]), 10000))
                return Convert.ToBase64String(kdf.GetBytes(32)) == parts[1];
        }

        /// <summary>Checks the password and, when it is right, stores a passport for userId and sets its cookie.</summary>
        public static TelnotraPassport SignIn(string userName, string password, int days, uint userId)
        {
            using (var cn = Abrir())
            {
                if (!VerifyPassword(cn, userName, password)) return null;
                var p = new Zeion.Connect.ZConnectPassport
                {
                    Token = Guid.NewGuid().ToString("N"), UserId = userId, Login = userName, Dias = days, Expira = Expiry(days)
                };
                Execute(cn, "INSERT INTO Passport (Token, UserId, Login, Dias, Expira) VALUES (@p0, @p1, @p2, @p3, @p4)",
                    p.Token, p.UserId, p.Login, p.Dias, p.Expira);
                SetCookie(p);
                return p;
            }
        }

        static void SetCookie(TelnotraPassport p)
        {
            var cookie = new HttpCookie(CookieName, p.Token) { HttpOnly = true, Path = "/" };
            if (p.Dias > 0) cookie.Expires = p.Expira;
            HttpContext.Current.Response.Cookies.Set(cookie);
        }

        /// <summary>The passport of the background task this thread runs.</summary>
        [ThreadStatic] internal static TelnotraPassport TaskPassport;

        /// <summary>The passport whose cookie the current request carries (or the task's), or null.</summary>
        public static TelnotraPassport GetCurrentPassport()
        {
            var context = HttpContext.Current;
            if (context == null) return TaskPassport;
            var cookie = context.Request.Cookies[CookieName];
            if (cookie == null || string.IsNullOrEmpty(cookie.Value)) return null;
            using (var cn = Abrir())
            using (var cmd = new MySqlCommand("SELECT Token, UserId, Login, Dias, Expira FROM Passport WHERE Token = @p0", cn))
            {
                cmd.Parameters.AddWithValue("@p0", cookie.Value);
                using (var r = cmd.ExecuteReader())
                {
                    if (!r.Read()) return null;
                    return new Zeion.Connect.ZConnectPassport
                    {
                        Token = r.GetString(0), UserId = r.GetUInt32(1), Login = r.GetString(2), Dias = r.GetInt32(3), Expira = r.GetDateTime(4)
                    };
                }
            }
        }

        /// <summary>Renews the expiry of the current passport; false when there is none or it has expired.</summary>
        public static bool Touch()
        {
            var p = GetCurrentPassport();
            if (p == null || !p.IsValid) return false;
            p.Expira = Expiry(p.Dias);
            using (var cn = Abrir())
                Execute(cn, "UPDATE Passport SET Expira = @p0 WHERE Token = @p1", p.Expira, p.Token);
            SetCookie(p);
            return true;
        }

        public static void SignOut()
        {
            var p = GetCurrentPassport();
            if (p != null)
                using (var cn = Abrir())
                    Execute(cn, "DELETE FROM Passport WHERE Token = @p0", p.Token);
            HttpContext.Current.Response.Cookies.Set(new HttpCookie(CookieName, "") { Path = "/", Expires = DateTime.Now.AddDays(-1) });
        }

        public static bool ChangePassword(TelnotraPassport passport, string oldPassword, string newPassword)
        {
            using (var cn = Abrir())
            {
                if (passport == null || !VerifyPassword(cn, passport.Login, oldPassword)) return false;
                return Execute(cn, "UPDATE Usuario SET Password = @p0 WHERE Login = @p1", HashPassword(newPassword), passport.Login) > 0;
            }
        }

        /// <summary>Sets a user's password without the old one, creating the user when it is new.</summary>
        public static bool SetPassword(string login, string password)
        {
            using (var cn = Abrir())
                return Execute(cn, "INSERT INTO Usuario (Login, Password) VALUES (@p0, @p1) ON DUPLICATE KEY UPDATE Password = @p1",
                    login, HashPassword(password)) > 0;
        }

        internal static bool HasValidPassport()
        {
            var p = GetCurrentPassport();
            return p != null && p.IsValid;
        }
    }

    /// <summary>MVC: an anonymous request goes to the sign-in page.</summary>
    public class TelnotraAuthorizeAttribute : System.Web.Mvc.AuthorizeAttribute
    {
        public const string LoginUrl = "~/Login.html";

        /// <summary>
        /// Unlike the AuthorizeCore of System.Web.Mvc.AuthorizeAttribute, which checks
        /// httpContext.User and the Users and Roles properties, this override ignores its argument
        /// and those properties, so only a valid passport for the request's cookie (or the thread's
        /// task passport) lets a request through.
        /// </summary>
        protected override bool AuthorizeCore(HttpContextBase httpContext)
        {
            return TelnotraMembershipManager.HasValidPassport();
        }

        protected override void HandleUnauthorizedRequest(System.Web.Mvc.AuthorizationContext filterContext)
        {
            // The MVC base answers an unauthorized request with an HttpUnauthorizedResult (401);
            // this override redirects to the sign-in page instead, passing the requested URL as
            // ReturnUrl.
            filterContext.Result = new System.Web.Mvc.RedirectResult(VirtualPathUtility.ToAbsolute(LoginUrl)
                + "?ReturnUrl=" + HttpUtility.UrlEncode(filterContext.HttpContext.Request.RawUrl));
        }
    }

    /// <summary>Web API: an anonymous request gets 401.</summary>
    public class TelnotraAuthorizeAPIAttribute : System.Web.Http.AuthorizeAttribute
    {
        /// <summary>
        /// Unlike the IsAuthorized of System.Web.Http.AuthorizeAttribute, which checks the
        /// request's principal and the Users and Roles properties, this override ignores
        /// actionContext and those properties and asks only for a valid passport; the base's
        /// HandleUnauthorizedRequest still gives the 401.
        /// </summary>
        protected override bool IsAuthorized(System.Web.Http.Controllers.HttpActionContext actionContext)
        {
            return TelnotraMembershipManager.HasValidPassport();
        }
    }
}

namespace Zeion.Security
{
    public class ZeionPassport : Telnotra.Security.TelnotraPassport { }

    public static class ZeionMembershipManager
    {
        public static ZeionPassport GetCurrentPassport()
        {
            return (ZeionPassport)Telnotra.Security.TelnotraMembershipManager.GetCurrentPassport();
        }
    }

    public class ZeionAuthorizeAttribute : Telnotra.Security.TelnotraAuthorizeAttribute { }

    public class ZeionAuthorizeAPIAttribute : Telnotra.Security.TelnotraAuthorizeAPIAttribute { }
}

namespace Zeion.Connect
{
    /// <summary>The passport every sign-in issues; the menu is built from it.</summary>
    public class ZConnectPassport : Zeion.Security.ZeionPassport { }
}

namespace Telnotra.Connect
{
    public static class ZConnectGlobals
    {
        static string _connectionString;

        /// <summary>The framework's database: the connection string named "Nyx".</summary>
        public static string ConnectionString
        {
            get { if (_connectionString == null) Initialize(); return _connectionString; }
        }

        public static void Initialize()
        {
            var cs = System.Configuration.ConfigurationManager.ConnectionStrings["Nyx"];
            if (cs == null) throw new InvalidOperationException("Connection string 'Nyx' is missing.");
            _connectionString = cs.ConnectionString;
        }

        internal static MySqlConnection Abrir()
        {
            var cn = new MySqlConnection(ConnectionString);
            cn.Open();
            return cn;
        }

        /// <summary>A command on cn whose parameters @p0, @p1... are args.</summary>
        internal static MySqlCommand Comando(MySqlConnection cn, string sql, params object[] args)
        {
            var cmd = new MySqlCommand(sql, cn);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
            return cmd;
        }
    }
}
