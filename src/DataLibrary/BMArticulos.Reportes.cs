using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>The catalogues of the web-store export. Lines and extensions carry no kind here: every article is kept in stock.</summary>
    public static partial class BMArticulos
    {
        public static Lineas ObtenerLineas(TipoArticulo tipo, Status status, uint pagina, uint registros)
        {
            return ObtenerLineas(new Linea { Status = status }, pagina, registros);
        }

        /// <summary>The extensions of line idLinea (0: any).</summary>
        public static Extensiones ObtenerExtensiones(uint idLinea, TipoEntrega tipo, Status status, uint pagina, uint registros)
        {
            return new Extensiones(Db.Query<Extension>("SELECT * FROM Extension WHERE (@idLinea = 0 OR IdLinea = @idLinea) AND (@status = 0 OR Status = @status) ORDER BY Nombre",
                new { idLinea, status }, pagina, registros));
        }
    }
}
