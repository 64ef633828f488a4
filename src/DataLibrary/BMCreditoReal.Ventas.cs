using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>Lender credits; this part holds what the payment tickets read of a ceded sale.</summary>
    public static partial class BMCreditoReal
    {
        public static DetalleCesion ObtenerDetallePorVenta(uint idVenta)
        {
            return Db.First<DetalleCesion>("SELECT * FROM DetalleCesion WHERE IdVenta = @idVenta ORDER BY Id DESC", new { idVenta });
        }
    }
}
