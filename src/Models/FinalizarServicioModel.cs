/*
 * Holds the request that closes or advances a service order, including the supplier and branch
 * details for an exchange.
 */
using System;
using Nyx.Entities;

namespace Nyx.Models
{
    public class FinalizarServicioModel
    {
        public OrdenServicio Servicio { get; set; }
        public DateTime Fecha { get; set; }
        /// <summary>
        /// Finalizar and Devolucion are separate flags, so a request may set either, both or
        /// neither.
        /// </summary>
        public bool Finalizar { get; set; }
        public bool Devolucion { get; set; }
        public string Autorizacion { get; set; }
        public uint IdProveedor { get; set; }
        public uint IdSucursalEntrega { get; set; }
    }
}
