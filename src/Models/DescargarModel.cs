/*
 * Form model with two required text inputs, RFC and Factura; the Display attributes set their
 * labels, a placeholder prompt and a help description.
 */
using System.ComponentModel.DataAnnotations;

namespace Nyx.Models
{
    public class DescargarModel
    {
        [Required]
        [DataType(DataType.Text)]
        [Display(Name="RFC", Prompt="XAXX010101000")]
        public string RFC { get; set; }

        [Required]
        [DataType(DataType.Text)]
        [Display(Name="Número de factura", Description="Número que combina serie y folio de la factura, sin espacios ni guiones.")]
        public string Factura { get; set; }
    }
}
