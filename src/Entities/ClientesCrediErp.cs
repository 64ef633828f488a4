/*
 * Holds a customer's name parts and address fields as separate strings, together with
 * nidprospecto.
 */
namespace Nyx.Entities
{
    public class ClientesCrediErp
    {
        public string Paterno { get; set; }
        public string Materno { get; set; }
        public string Nombre { get; set; }
        public string SegundoNombre { get; set; }
        /// <summary>
        /// An int, unlike the uint ids of the other entities, so it can hold negative values.
        /// </summary>
        public int nidprospecto { get; set; }
        public string Scalle { get; set; }
        public string Scolonia { get; set; }
        public string Scp { get; set; }
        public string Sestadolug { get; set; }
        public string SMunicipio { get; set; }
        public string Snumeroint { get; set; }
        public string Snumext { get; set; }
        public string Sestado { get; set; }
    }
}
