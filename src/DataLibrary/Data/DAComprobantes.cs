using System;
using System.Data;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary.Data
{
    /// <summary>The vouchers' stamps; cn and tx, when given, are the connection and transaction to run in.</summary>
    public static class DAComprobantes
    {
        public static Timbre ObtenerTimbre(uint idComprobante, IDbConnection cn)
        {
            return Db.Con(cn, c => c.QueryFirstOrDefault<Timbre>("SELECT * FROM Timbre WHERE IdComprobante = @idComprobante", new { idComprobante }));
        }

        /// <summary>Marks the voucher and its stamp cancelled by employee idEmpleado.</summary>
        public static bool CancelarTimbre(uint idComprobante, uint idEmpleado, IDbConnection cn, IDbTransaction tx)
        {
            return Db.Con(cn, c => c.Execute("UPDATE Timbre SET Status = @Cancelado, CanceladoPor = @idEmpleado WHERE IdComprobante = @idComprobante; "
                + "UPDATE Comprobante SET Status = @anulado WHERE Id = @idComprobante", new { idComprobante, idEmpleado, Status.Cancelado,
                anulado = StatusComprobante.Cancelado }, tx) > 0);
        }

        /// <summary>The transfer voucher of the transport order (not cancelled) with its stamp; null when it has none.</summary>
        public static EmisionComprobante ObtenerParaEmitirTraslado(uint idOrden)
        {
            var e = Db.First<EmisionComprobante>("SELECT * FROM Comprobante WHERE IdVenta = @idOrden AND Tipo = @tipo AND Origen = @origen AND Status <> @anulado "
                + "ORDER BY Id DESC", new { idOrden, tipo = TipoComprobante.TrasladoCosto, origen = OrigenComprobante.Distribucion, anulado = StatusComprobante.Cancelado });
            if (e != null) e.Timbre = ObtenerTimbre(e.Id, null);
            return e;
        }

        /// <summary>Stores the transfer voucher pending, with the next folio of its series.</summary>
        public static bool GuardarComprobanteTraslado(Comprobante comprobante, IDbConnection cn, IDbTransaction tx)
        {
            return BMCajas.Guardar(cn, tx, comprobante);
        }

        /// <summary>
        /// Stores what issuing the transfer voucher gave: its files and, when it was stamped (uuid), its stamp, the voucher Timbrado.
        /// Returns its stamp (null when it has none).
        /// </summary>
        public static Timbre EmitirTraslado(uint id, DateTime fecha, string uuid, string nombreXML, string nombrePDF, uint idEmpleado)
        {
            var args = new { id, fecha, uuid = uuid ?? "", nombreXML, nombrePDF, idEmpleado, timbrado = StatusComprobante.Timbrado, Status.Activo };
            Db.InTransaction((cn, tx) => cn.Execute("UPDATE Comprobante SET NombreXML = @nombreXML, NombrePDF = @nombrePDF, ModificadoPor = @idEmpleado, "
                + "Status = IF(@uuid = '', Status, @timbrado), Fecha = IF(@uuid = '', Fecha, @fecha) WHERE Id = @id", args, tx) > 0
                && (args.uuid == "" || cn.Execute("INSERT INTO Timbre (IdComprobante, UUID, Fecha, Status) VALUES (@id, @uuid, @fecha, @Activo) "
                + "ON DUPLICATE KEY UPDATE UUID = @uuid, Fecha = @fecha", args, tx) > 0));
            return ObtenerTimbre(id, null);
        }
    }
}
