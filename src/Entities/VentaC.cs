namespace Nyx.Entities
{
    /// <summary>A sale's account: what it costs, what is paid, owed, and owed past its dates.</summary>
    public class VentaC
    {
        public uint Id { get; set; }
        public decimal Importe { get; set; }
        public decimal Pagado { get; set; }
        public decimal Saldo { get; set; }
        public decimal Vencido { get; set; }
    }
}
