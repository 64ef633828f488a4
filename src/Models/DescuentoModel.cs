/*
 * Filter for Descuento records with two date ranges, one bounding the start date and one bounding
 * the end date, plus Pagina and Registros paging.
 */
using Nyx.Entities;
using System;

namespace Nyx.Models
{
    public class DescuentoModel
    {
        public Descuento Descuento { get; set; }
        public DateTime FechaInicioInicial { get; set; }
        public DateTime FechaInicioFinal { get; set; }
        public DateTime FechaFinalInicial { get; set; }
        public DateTime FechaFinalFinal { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
