// Stand-in for the invoicing web service (WCF reference TorrevelFacturas.ServiceReference1) that prints the account
// statement of a credit request: a PDF (through Nyx.Stubs.Pdf) of the request (table Ordennuevocredito) and of the
// payments of its sale, read from the database, written under the APL.PDFPath setting.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MySqlConnector;
using Nyx.Stubs;
using Telnotra.Connect;
using Telnotra.Helpers;

namespace TorrevelFacturas.ServiceReference1
{
    public class Generaciondesaldoimpreso
    {
        /// <summary>The PDF's path; null when there is no such request.</summary>
        public string Archivopdf { get; set; }
    }

    public class SfacturacionClient
    {
        static DataTable Leer(string sql, object valor)
        {
            var t = new DataTable();
            using (var a = new MySqlDataAdapter(sql, ZConnectGlobals.ConnectionString))
            {
                a.SelectCommand.Parameters.AddWithValue("@p", valor);
                a.Fill(t);
            }
            return t;
        }

        /// <summary>The statement of the latest request of that number: its data, what its sale's payments paid and owe.</summary>
        public Generaciondesaldoimpreso generaciondesaldoimpreso(string usuario, string clave, string solicitud)
        {
            var r = new Generaciondesaldoimpreso();
            var o = Leer("SELECT o.Id, o.Solicitud, c.Nombre AS Cliente, o.IdVenta AS Venta, o.Fecha, o.Importe FROM Ordennuevocredito o "
                + "LEFT JOIN Cliente c ON c.Id = o.IdCliente WHERE o.Solicitud = @p ORDER BY o.Id DESC LIMIT 1", solicitud ?? "");
            if (o.Rows.Count == 0) return r;
            var pagos = Leer("SELECT Id AS Pago, FechaProgramada AS Vence, FechaPago, Importe, IF(Status = 1, 'Pagado', 'Por pagar') AS Estado FROM Pago "
                + "WHERE IdVenta = @p AND Status <> 2 ORDER BY FechaProgramada, Id", o.Rows[0]["Venta"]);
            var pagado = pagos.Select("Estado = 'Pagado'").Sum(p => (decimal)p["Importe"]);
            var lineas = o.Columns.Cast<DataColumn>().Skip(1).Select(c => new KeyValuePair<string, object>(c.ColumnName, o.Rows[0][c])).ToList();
            lineas.Add(new KeyValuePair<string, object>("Pagado", pagado));
            lineas.Add(new KeyValuePair<string, object>("Saldo", (decimal)o.Rows[0]["Importe"] - pagado));
            r.Archivopdf = ResourceHelper.GetAppSetting("APL.PDFPath") + "edocuenta" + o.Rows[0]["Id"] + ".pdf";
            Pdf.Guardar(r.Archivopdf, "Estado de cuenta", lineas, Tabla.De("Pagos", pagos));
            return r;
        }
    }
}
