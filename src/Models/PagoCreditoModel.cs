namespace Nyx.Models
{
    /// <summary>
    /// A collection payment to link to a lender instalment (Credito) or to unlink from one (IdPagoCredito).
    /// </summary>
    public class PagoCreditoModel
    {
        public uint IdPago { get; set; }
        public uint IdPagoCredito { get; set; }
        public Entities.PagoCredito Credito { get; set; }
        public bool AjustarSaldo { get; set; }
    }
}
