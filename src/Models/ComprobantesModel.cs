/*
 * Holds the criteria and paging of a voucher search. Each filter field starts at its default
 * value, which the summary below treats as "any", so a new model matches every voucher until
 * fields are set.
 */
using System;
using Nyx.Entities;

namespace Nyx.Models
{
    /// <summary>Filters of a voucher search (0, "", MinValue, Ninguno: any) and its page.</summary>
    public class ComprobantesModel
    {
        public TipoComprobante Tipo { get; set; }
        public uint IdMovimiento { get; set; }
        public uint IdVenta { get; set; }
        public uint IdRazonSocial { get; set; }
        public uint IdDireccion { get; set; }
        public string Serie { get; set; }
        public uint Folio { get; set; }
        /// <summary>
        /// DateTime.MinValue on either end leaves that side of the range open.
        /// </summary>
        public DateTime FechaInicial { get; set; }
        public DateTime FechaFinal { get; set; }
        public OrigenComprobante Origen { get; set; }
        public StatusComprobante Status { get; set; }
        /// <summary>
        /// Pagina and Registros are unsigned, so a negative page or page size cannot be sent.
        /// </summary>
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
