/*
 * Mirrors OrdenCompraModel but holds an OrdenCompraDOS entity and adds IdFolioRecibir,
 * IdProveedorRecibir and recibirfactura fields.
 */
using System;
namespace Nyx.Models
{
    public class OrdenCompraModelDOS
    {
        public Entities.OrdenCompraDOS Orden { get; set; }
        public Entities.DetalleOrdenCompra Detalle { get; set; }
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public DateTime FechaEntregaInicial { get; set; }
        public DateTime FechaEntregaFinal { get; set; }
        public uint FolioInicial { get; set; }
        public uint FolioFinal { get; set; }

        /// <summary>
        /// IdFolioRecibir and IdFolioRecibirs hold a folio as a uint and as a string; they are
        /// separate properties and nothing here keeps them in step.
        /// </summary>
        public uint IdFolioRecibir { get; set; }
        public string IdFolioRecibirs { get; set; }
        public string recibirfactura { get; set; }
        /// <summary>
        /// IdProveedorRecibir and IdProveedorRecibirs likewise hold separate uint and string
        /// values.
        /// </summary>
        public uint IdProveedorRecibir { get; set; }
        public string IdProveedorRecibirs { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
