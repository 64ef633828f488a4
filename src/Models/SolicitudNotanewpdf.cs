/*
 * Same rfc and total strings as the PeroCfdi model, but keyed by a uint id.
 */
namespace Nyx.Models
{
    public class SolicitudNotanewpdf
    {
        public uint id { get; set; }
        public string rfc { get; set; }
        public string total { get; set; }
    }
}
