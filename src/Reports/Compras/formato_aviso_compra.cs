/*
 * Groups a purchase order with its supplier, requesting and authorizing employees, branch, credit
 * policy, term, period and line items, each line paired with its article, in settable holders with
 * no logic.
 */
using System.Collections.Generic;
using Nyx.Reports.Compras;
using Nyx.Entities;
using Nyx.Reports.Resources;
using Zeion;
using Nyx.Reports.Common;

namespace Nyx.Reports.Compras
{
    public class DetalleOrdenCompraInfo
    {
        public DetalleOrdenCompra Detalle { get; set; }
        public Articulo Articulo { get; set; }
    }

    //listas
    public class DetalleCompraInfoList : List<DetalleOrdenCompraInfo>
    {

    }

    //clases
    public class OrdenCompraInfo
    {
        public OrdenCompra Orden { get; set; }
        public Proveedor Proveedor { get; set; }
        public Empleado Solicita { get; set; }
        public Empleado Autoriza { get; set; }
        public Sucursal Sucursal { get; set; }
        /// <summary>
        /// Nothing initializes this list, so it stays null until a caller assigns one.
        /// </summary>
        public DetalleCompraInfoList Detalles { get; set; }
        public PoliticaCredito Politica { get; set; }
        public Plazo Plazo { get; set; }
        public Periodo Periodo { get; set; }
    }
}
