// Stand-in for the electronic-invoice (CFDI) service (ApalachesFacturas.generacionfactura), the smallest form
// the purchases' part needs: the connection to its ledger of stamps (table CfdiTimbre) and its answer type.
using MySqlConnector;
using Telnotra.Connect;

namespace ApalachesFacturas.generacionfactura
{
    public partial class clscfd
    {
        static MySqlCommand Comando(MySqlConnection cn, string sql, params object[] args)
        {
            var cmd = new MySqlCommand(sql, cn);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i]);
            return cmd;
        }

        static MySqlConnection Abrir()
        {
            var cn = new MySqlConnection(ZConnectGlobals.ConnectionString);
            cn.Open();
            return cn;
        }
    }
}

// The service's answer, in the global namespace.
public class timbrecancelado
{
    public string codigo { get; set; }
    public string mensaje { get; set; }
    public string idcomprobante { get; set; }
}
