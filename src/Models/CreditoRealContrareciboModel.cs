using Nyx.Entities;

namespace Nyx.Models
{
    /// <summary>The counter-receipt to generate and the received credits (Ids) it takes.</summary>
    public class CreditoRealContrareciboModel
    {
        public CreditoRealContrarecibo Contrarecibo { get; set; }
        public uint[] Ids { get; set; }
    }
}
