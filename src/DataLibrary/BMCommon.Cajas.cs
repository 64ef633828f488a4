using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>What the cash desk reads of a company name: one of its addresses.</summary>
    public static partial class BMCommon
    {
        public static Lugar ObtenerLugarPorRazonSocial(uint idRazonSocial, uint idDireccion)
        {
            return Db.First<Lugar>("SELECT d.*, l.Descripcion, l.Status FROM RazonSocialLugar l JOIN Direccion d ON d.Id = l.IdDireccion WHERE l.IdRazonSocial = @idRazonSocial "
                + "AND l.IdDireccion = @idDireccion", new { idRazonSocial, idDireccion });
        }
    }
}
