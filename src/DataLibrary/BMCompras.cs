using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>Purchases; this part holds the suppliers.</summary>
    public static partial class BMCompras
    {
        #region Proveedores
        public static Proveedor ObtenerProveedor(uint id)
        {
            return Db.First<Proveedor>("SELECT * FROM Proveedor WHERE Id = @id", new { id });
        }

        /// <summary>Suppliers whose name and RFC contain the filter's, with its status (empty / Todos: any).</summary>
        public static Proveedores ObtenerProveedores(Proveedor filtro, uint pagina, uint registros)
        {
            var f = filtro ?? new Proveedor();
            string nombre = f.Nombre ?? "", rfc = f.Rfc ?? "";
            return new Proveedores(Db.Query<Proveedor>("SELECT * FROM Proveedor WHERE (@nombre = '' OR Nombre LIKE CONCAT('%', @nombre, '%'))"
                + " AND (@rfc = '' OR Rfc LIKE CONCAT('%', @rfc, '%')) AND (@Status = 0 OR Status = @Status) ORDER BY Nombre, Id",
                new { nombre, rfc, f.Status }, pagina, registros));
        }

        /// <summary>The active suppliers matching the filter's name and RFC.</summary>
        public static Proveedores ObtenerProveedoresactivos(Proveedor filtro, uint pagina, uint registros)
        {
            return ObtenerProveedores(new Proveedor { Nombre = filtro?.Nombre, Rfc = filtro?.Rfc, Status = Status.Activo }, pagina, registros);
        }

        public static bool GuardarProveedor(ref Proveedor registro)
        {
            return registro != null && Db.Save(registro, "Proveedor");
        }

        public static Proveedor CancelarProveedor(uint id)
        {
            Db.Cancel("Proveedor", id);
            return ObtenerProveedor(id);
        }

        public static Proveedores CancelarProveedores(uint[] ids)
        {
            return new Proveedores(Db.Cancel<Proveedor>("Proveedor", ids));
        }
        #endregion
    }
}
