namespace Nyx.Models
{
    /// <summary>
    /// A voucher to issue: email (may be empty) receives its PDF; t1, t2, t3 are the CFDI's use, payment form and payment
    /// method codes; preview writes its files without stamping it.
    /// </summary>
    public class EmitirComprobanteModel
    {
        public Entities.Comprobante comprobante { get; set; }
        public string email { get; set; }
        public string t1 { get; set; }
        public string t2 { get; set; }
        public string t3 { get; set; }
        public bool preview { get; set; }
    }
}
