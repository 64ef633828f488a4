namespace Nyx.Entities
{
    /// <summary>The description and summary the web store shows of an article; Id is the article's id.</summary>
    public class ArticuloWeb
    {
        public uint Id { get; set; }
        public string Descripcion { get; set; }
        public string Resumen { get; set; }
    }
}
