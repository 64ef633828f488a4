/*
 * Holds uuid, rfc and total, all as strings, so total is not numeric here.
 */
namespace Nyx.Models
{
    public class SolicitudNotaCreditoModelkeeppPDFPeroCfdi
    {
        public string uuid { get; set; }
        public string rfc { get; set; }
        public string total { get; set; }
    }
}
