/*
 * Holds the criteria of an expense search. A Gasto is used as the filter template, alongside a
 * folio range, the operation to run, a refund state and the page wanted.
 */
using System;
using Nyx.Entities;

namespace Nyx.Models
{
    public class BusquedaGastosModel
    {
        public Gasto Gasto { get; set; }
        public uint FolioInicial { get; set; }
        public uint FolioFinal { get; set; }
        public TipoOperacion Operacion { get; set; }
        /// <summary>
        /// A bool, so an unset value reads as false.
        /// </summary>
        public bool Proceso { get; set; }
        public StatusDevolucion StatusDevolucion { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
