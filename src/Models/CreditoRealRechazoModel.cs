using System;

namespace Nyx.Models
{
    /// <summary>The lender credits rejected, when and why.</summary>
    public class CreditoRealRechazoModel
    {
        public uint[] Ids { get; set; }
        public DateTime Fecha { get; set; }
        public string Observaciones { get; set; }
    }
}
