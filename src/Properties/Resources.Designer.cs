namespace Nyx.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// The strings of Resources.resx.
    /// </summary>
    public class Resources
    {
        static ResourceManager resourceMan;

        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Nyx.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        public static CultureInfo Culture { get; set; }

        public static string DispositivoNoAcceso
        {
            get { return ResourceManager.GetString("DispositivoNoAcceso", Culture); }
        }

        public static string ContrareciboNoLocalizado
        {
            get { return ResourceManager.GetString("ContrareciboNoLocalizado", Culture); }
        }

        public static string CRCesionNoLocalizada
        {
            get { return ResourceManager.GetString("CRCesionNoLocalizada", Culture); }
        }

        public static string SucursalNoLocalizada
        {
            get { return ResourceManager.GetString("SucursalNoLocalizada", Culture); }
        }

        public static string SucursalModoVentaNoPermitido
        {
            get { return ResourceManager.GetString("SucursalModoVentaNoPermitido", Culture); }
        }

        public static string TipoVentaNoAceptable
        {
            get { return ResourceManager.GetString("TipoVentaNoAceptable", Culture); }
        }

        public static string NoLocalizada
        {
            get { return ResourceManager.GetString("NoLocalizada", Culture); }
        }

        public static string OrdenCompraNoLocalizada
        {
            get { return ResourceManager.GetString("OrdenCompraNoLocalizada", Culture); }
        }
    }
}
