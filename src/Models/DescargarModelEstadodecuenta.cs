/*
 * Form model with one required text input, SOLICITUD, whose label is that same name.
 */
using System.ComponentModel.DataAnnotations;

namespace Nyx.Models
{
    public class DescargarModelEstadodecuenta
    {

        [Required]
        [DataType(DataType.Text)]
        [Display(Name="SOLICITUD")]
        public string SOLICITUD { get; set; }
    }
}
