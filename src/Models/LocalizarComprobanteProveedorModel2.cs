/*
 * Locates supplier comprobantes by a date range and a type instead of a supplier id and RFC.
 */
using System;
namespace Nyx.Models
{
    public class LocalizarComprobanteProveedorModel2
    {
        public DateTime FechaInicial { get; set; }


        public DateTime FechaFinal { get; set; }


        public Entities.TipoComprobanteProveedor Tipo { get; set; }
    }
}
