namespace Nyx.Entities.Common
{
    /// <summary>One screen of the menu.</summary>
    public class OpcionMenu
    {
        public string Modulo { get; set; }
        public string Nombre { get; set; }
        public string Url { get; set; }
    }
}
