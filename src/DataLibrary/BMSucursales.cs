using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    public static class BMSucursales
    {
        public static Sucursal ObtenerSucursal(uint id)
        {
            return Db.First<Sucursal>("SELECT * FROM Sucursal WHERE Id = @id", new { id });
        }

        public static Regiones ObtenerRegiones(Status status)
        {
            return new Regiones(Db.Query<Region>("SELECT * FROM Region WHERE (@status = 0 OR Status = @status) ORDER BY Nombre", new { status }));
        }
    }
}
