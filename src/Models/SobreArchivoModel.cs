using Nyx.Entities;

namespace Nyx.Models
{
    /// <summary>An envelope and the box it goes in (a new box when its Id is 0).</summary>
    public class SobreArchivoModel
    {
        public CreditoRealCaja Caja { get; set; }
        public CreditoRealSobre Sobre { get; set; }
    }
}
