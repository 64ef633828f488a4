using System;
using System.Data;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    public static partial class BMAlmacenes
    {
        /// <summary>
        /// Enters (or takes out) a document's quantity of an article in the branch's physical, available and fiscal
        /// kardex, applied, within the caller's transaction; false when an exit finds less physical stock.
        /// </summary>
        internal static bool Mover(IDbConnection cn, IDbTransaction tx, TipoOrigenFisico origen, uint idOrigen, uint idSucursal, uint idArticulo, uint cantidad, TipoMovimiento movimiento)
        {
            var ahora = DateTime.Now;
            var e = new ExistenciaFisica { Origen = origen, IdOrigen = idOrigen, IdSucursal = idSucursal, IdArticulo = idArticulo, Cantidad = cantidad, Movimiento = movimiento,
                Status = StatusMovimientoFisico.Pendiente, Creado = ahora };
            if (!Db.Save(e, Fisica, cn, tx) || !Aplicar(cn, tx, e.Id, null)) return false;
            Db.Save(new ExistenciaDisponible { Origen = origen, IdOrigen = idOrigen, IdSucursal = idSucursal, IdArticulo = idArticulo, Cantidad = cantidad, Movimiento = movimiento,
                Status = StatusMovimientoDisponible.Aplicado, Creado = ahora }, Disponible, cn, tx);
            return Db.Save(new ExistenciaFiscal { Origen = (TipoOrigenFiscal)origen, IdOrigen = idOrigen, IdArticulo = idArticulo, Cantidad = cantidad, Movimiento = movimiento,
                Status = StatusMovimiento.Aplicado, Creado = ahora }, Fiscal, cn, tx);
        }
    }
}
