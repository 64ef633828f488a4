/*
 * Holds two path strings, a bool and a System.Drawing Image, which this object never disposes.
 */
using System.Drawing;

namespace Nyx.Models
{
    public class SolicitudNotaCreditoModelkeeppPDF
    {
        public string rutaXML { get; set; }

        public  string rutaPDF { get; set; }

        public  Image Imagen { get; set; }

        public bool abrir { get; set; }
    }
}
