// Stand-in for the Telnotra/Zeion configuration, helper, log, exception and transaction pieces: settings
// come from Web.config appSettings (folders under the site root), the log is a text file under App_Data,
// layouts are files of the site.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using MySqlConnector;
using Telnotra.Configuration;

namespace Telnotra.Configuration
{
    public static class ConfigHelper
    {
        public static string GetString(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        internal static string GetFolder(string key, string defaultPath)
        {
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, GetString(key) ?? defaultPath);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>The path, a leading "~/" standing for the site's folder.</summary>
        internal static string RutaDelSitio(string ruta)
        {
            return ruta != null && ruta.StartsWith("~/") ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ruta.Substring(2)) : ruta;
        }
    }

    public class MVCGlobals
    {
        public static string PathTemporal { get { return ConfigHelper.GetFolder("Nyx.Temp", "App_Data/Temp"); } }

        public static string NombreProyecto { get { return ConfigHelper.GetString("Nyx.AppName"); } }
    }
}

namespace Zeion.Configuration
{
    public class MVCGlobals : Telnotra.Configuration.MVCGlobals { }
}

namespace Telnotra.Helpers
{
    public class ResourceHelper
    {
        /// <summary>The setting; a path starting with "~/" is under the site's folder.</summary>
        public static object GetAppSetting(string key)
        {
            return ConfigHelper.RutaDelSitio(ConfigHelper.GetString(key));
        }
    }

    public static class LayoutHelper
    {
        /// <summary>The text of a layout file of the site (path under the site root); empty when there is none.</summary>
        public static string GetLayout(string path)
        {
            var archivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            return File.Exists(archivo) ? File.ReadAllText(archivo) : string.Empty;
        }
    }

    public static class Utilities
    {
        /// <summary>"1,2, 3" (or separated by ; or |) to {1, 2, 3}; null when the text is empty.</summary>
        public static uint[] FromStringToUIntArray(this string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            return s.Split(new[] { ',', ';', '|', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(uint.Parse).ToArray();
        }

        static readonly string[] Unidades = (" un dos tres cuatro cinco seis siete ocho nueve diez once doce trece catorce quince dieciséis"
            + " diecisiete dieciocho diecinueve veinte veintiún veintidós veintitrés veinticuatro veinticinco veintiséis veintisiete"
            + " veintiocho veintinueve").Split(' ');
        static readonly string[] Decenas = "   treinta cuarenta cincuenta sesenta setenta ochenta noventa".Split(' ');
        static readonly string[] Centenas = (" ciento doscientos trescientos cuatrocientos quinientos seiscientos setecientos"
            + " ochocientos novecientos").Split(' ');

        /// <summary>1521.5 gives "mil quinientos veintiún pesos 50/100 M.N.".</summary>
        public static string ToWords(this decimal importe)
        {
            importe = Math.Round(importe, 2);
            var pesos = (long)Math.Truncate(importe);
            return string.Format("{0}{1} {2:00}/100 M.N.", Palabras(pesos),
                pesos == 1 ? " peso" : pesos > 0 && pesos % 1000000 == 0 ? " de pesos" : " pesos", (int)((importe - pesos) * 100));
        }

        static string Palabras(long n)
        {
            long m = n / 1000000, k = n / 1000 % 1000;
            var s = (m == 0 ? "" : m == 1 ? "un millón " : Palabras(m) + " millones ") + (k == 0 ? "" : k == 1 ? "mil " : Cientos(k) + " mil ");
            return n == 0 ? "cero" : (s + Cientos(n % 1000)).Trim();
        }

        static string Cientos(long n)
        {
            if (n == 100) return "cien";
            long r = n % 100;
            var d = r < 30 ? Unidades[r] : Decenas[r / 10] + (r % 10 > 0 ? " y " + Unidades[r % 10] : "");
            return (Centenas[n / 100] + " " + d).Trim();
        }
    }

    public class AssemblyUtility
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetApplicationVersionNumber()
        {
            return Assembly.GetCallingAssembly().GetName().Version.ToString();
        }
    }
}

namespace Zeion.Helpers
{
    public class ResourceHelper : Telnotra.Helpers.ResourceHelper { }

    public class AssemblyUtility : Telnotra.Helpers.AssemblyUtility { }

    public static class Utilities
    {
        public static uint[] FromStringToUIntArray(this string s) { return Telnotra.Helpers.Utilities.FromStringToUIntArray(s); }
    }
}

namespace Zeion.Data.Wrappers
{
    /// <summary>A connection and its transaction; disposed uncommitted, it rolls back.</summary>
    public class TransactionWrapper : IDisposable
    {
        public MySqlConnection Connection { get; private set; }
        public MySqlTransaction Transaction { get; private set; }

        public TransactionWrapper(string connectionString)
        {
            Connection = new MySqlConnection(connectionString);
            Connection.Open();
            Transaction = Connection.BeginTransaction();
        }

        public void Commit() { Transaction.Commit(); }

        public void Dispose()
        {
            Transaction.Dispose();
            Connection.Dispose();
        }
    }
}

namespace Telnotra.Exceptions
{
    public class TelnotraException : Exception
    {
        public TelnotraException(string message) : base(message) { }
    }
}

namespace Telnotra.Log
{
    public static class LogManager
    {
        static readonly object _lock = new object();

        public static string LogFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "App_Data", "Nyx.log"); }
        }

        public static void Log(Exception ex)
        {
            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                File.AppendAllText(LogFile, DateTime.Now.ToString("s") + " " + ex + Environment.NewLine);
            }
        }
    }
}

namespace Zeion.Log
{
    public static class LogManager
    {
        public static void Log(Exception ex) { Telnotra.Log.LogManager.Log(ex); }

        public static void AsyncLog(Exception ex) { Task.Run(() => Telnotra.Log.LogManager.Log(ex)); }
    }
}

// Namespaces the code imports with nothing of them in use.
namespace Telnotra.DataLibrary { internal static class Namespace { } }
namespace Telnotra.Entities.Views { internal static class Namespace { } }
namespace Telnotra.MVC { internal static class Namespace { } }
namespace Telnotra.Web.Helpers { internal static class Namespace { } }
namespace WebMatrix.WebData { internal static class Namespace { } }
namespace Zeion.Extensors { internal static class Namespace { } }
