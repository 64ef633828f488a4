// Stand-in for the Telnotra/Zeion configuration, helper, log and exception pieces: settings come
// from Web.config appSettings, the log is a text file under App_Data, layouts are files of the site.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Telnotra.Configuration
{
    public static class ConfigHelper
    {
        public static string GetString(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }
    }
}

namespace Telnotra.Helpers
{
    public static class ResourceHelper
    {
        public static object GetAppSetting(string key)
        {
            return Telnotra.Configuration.ConfigHelper.GetString(key);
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
namespace Telnotra.Mail { internal static class Namespace { } }
namespace Telnotra.MVC { internal static class Namespace { } }
namespace WebMatrix.WebData { internal static class Namespace { } }
