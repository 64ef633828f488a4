/*
 * Holds a purchase order id with a contact string and a single Emails string.
 */
namespace Nyx.Models
{
    public class EnvioOrdenCompraModel
    {
        public uint IdOrdenCompra { get; set; }
        public string Contacto { get; set; }
        public string Emails { get; set; }
    }
}
