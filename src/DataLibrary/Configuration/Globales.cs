using System.Configuration;

namespace Nyx.DataLibrary.Configuration
{
    public static class Globales
    {
        /// <summary>The ERP database: connection string "Nyx" of Web.config.</summary>
        public static string ConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["Nyx"].ConnectionString; }
        }
    }
}
