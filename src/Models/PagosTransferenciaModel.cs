/*
 * Holds one transfer's data as strings plus a double MontoPago; FechaOperacion stays a string, so
 * no date parsing or checking happens in this type.
 */
namespace Nyx.Models
{
    public class PagosTransferenciaModel
    {
        public string FechaOperacion { get; set; }
        public string ClaveSPEI { get; set; }
        public string Sello { get; set; }
        public string NumeroCertificado { get; set; }
        public string CadenaCDA { get; set; }
        public string BancoReceptor { get; set; }
        public string ReceptorCuenta { get; set; }
        public double MontoPago { get; set; }
        public string BancoEmisor { get; set; }
        public string EmisorCuenta { get; set; }
    }
}
