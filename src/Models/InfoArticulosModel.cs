namespace Nyx.Models
{
    /// <summary>The articles to price for a sale in a branch under a policy.</summary>
    public class InfoArticulosModel
    {
        public uint[] IdArticulos { get; set; }
        public uint IdSucursal { get; set; }
        public uint IdPolitica { get; set; }
    }
}
