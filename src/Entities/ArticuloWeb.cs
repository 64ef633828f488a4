namespace Nyx.Entities
{
    /// <summary>What the web store shows of an article; Id is the article's id.</summary>
    public class ArticuloWeb
    {
        public uint Id { get; set; }
        public string Resumen { get; set; }
        public bool Descontinuado { get; set; }
        public bool Liquidacion { get; set; }
    }
}
