namespace Nyx.Models
{
    /// <summary>A voucher with the customer it is made out for.</summary>
    public class GuardarComprobanteModel
    {
        public uint IdCliente { get; set; }
        public Entities.Comprobante Comprobante { get; set; }
    }
}
