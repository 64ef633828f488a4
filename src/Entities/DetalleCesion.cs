namespace Nyx.Entities
{
    public enum StatusPagoCredito
    {
        Todos = 0,
        Vigente = 1,
        Cancelado = 2
    }

    /// <summary>The lender's credit that pays a sale: its balance.</summary>
    public class CesionCliente
    {
        public uint Id { get; set; }
        public uint IdVenta { get; set; }
        public decimal Saldo { get; set; }
        public StatusPagoCredito Status { get; set; }
    }

    public class DetalleCesion
    {
        public uint Id { get; set; }
        public uint IdVenta { get; set; }
        public uint IdCliente { get; set; }
        public string NombreCliente { get; set; }
        public string Operacion { get; set; }
    }
}
