/*
 * Defines the records of expense advances. A Gasto is proven by Comprobacion records, each made of
 * ConceptoComprobacion lines. A Prorrateo splits a concept among branches, and a Devolucion
 * settles the gap between what was given and what was proven. The records are property bags with
 * no checks of their own, linked to each other only through their Id fields (IdGasto,
 * IdComprobacion, IdConcepto). Every enum's zero member is its default, so a filter that is never
 * set means "any" or "none". Each entity has a List-derived collection type with the three List
 * constructors.
 */
using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>Procesado: its proof handed in; Todos means "any".</summary>
    public enum StatusGasto
    {
        Todos = 0,
        Capturado = 1,
        Autorizado = 2,
        Procesado = 3,
        Comprobado = 4,
        Cancelado = 5,
        /// <summary>
        /// Shares the value 5 with Cancelado, so both names compare equal and parse to the same
        /// member; ToString on that value may print either name.
        /// </summary>
        CANCELADO = Cancelado
    }

    public enum OrigenGasto
    {
        Todos = 0,
        Directo = 1,
        Instalacion = 2
    }

    public enum TipoOperacion
    {
        /// <summary>
        /// Zero is the default, so a search model that never sets an operation asks for none.
        /// </summary>
        Ninguna = 0,
        AutorizarDevolucion = 1,
        AplicarDevoluciones = 2
    }

    /// <summary>Procesada until paid; Todos means "any".</summary>
    public enum StatusDevolucion
    {
        Todos = 0,
        Procesada = 1,
        Aplicada = 2
    }

    /// <summary>Money given to an employee for a period; Comprobado: what its proofs prove.</summary>
    public class Gasto
    {
        /// <summary>
        /// Ids are unsigned, so 0 is the only "unset" value and a negative id cannot be stored.
        /// </summary>
        public uint Id { get; set; }
        public uint IdPersonal { get; set; }
        public uint IdAutoriza { get; set; }
        public uint IdSede { get; set; }
        public uint IdCentroCosto { get; set; }
        public string Descripcion { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime FechaFin { get; set; }
        public decimal Importe { get; set; }
        /// <summary>
        /// Holds the proven total that Devolucion is measured against: with Importe 1000 and
        /// Comprobado 850 the balance is 150 to return, and with Comprobado 1200 it is -200, owed
        /// to the employee.
        /// </summary>
        public decimal Comprobado { get; set; }
        public OrigenGasto Origen { get; set; }
        public StatusGasto Status { get; set; }
        /// <summary>Not a column.</summary>
        public Comprobaciones Comprobaciones { get; set; }
    }

    /// <summary>A proof of an expense by a supplier invoice (0: none); Importe: its concepts' sum.</summary>
    public class Comprobacion
    {
        public uint Id { get; set; }
        public uint IdGasto { get; set; }
        /// <summary>
        /// A uint, so "no invoice" can only be 0, never null.
        /// </summary>
        public uint IdFactura { get; set; }
        public DateTime Fecha { get; set; }
        public decimal Importe { get; set; }
        public ConceptosComprobacion Conceptos { get; set; }
    }

    public class ConceptoComprobacion
    {
        public uint Id { get; set; }
        public uint IdComprobacion { get; set; }
        public string Descripcion { get; set; }
        public decimal Importe { get; set; }
        /// <summary>
        /// Kept per concept, so one proof may mix concepts that count and concepts that do not.
        /// </summary>
        public bool Comprobable { get; set; }
    }

    /// <summary>A branch's share of a concept.</summary>
    public class Prorrateo
    {
        public uint Id { get; set; }
        public uint IdConcepto { get; set; }
        public uint IdSucursal { get; set; }
        /// <summary>
        /// Porcentaje and Importe are stored side by side, and nothing in this type keeps them in
        /// step or makes the shares of a concept add up to 100.
        /// </summary>
        public decimal Porcentaje { get; set; }
        public decimal Importe { get; set; }
    }

    /// <summary>The amount given less the proven (negative: owed to the employee).</summary>
    public class Devolucion
    {
        public uint Id { get; set; }
        public uint IdGasto { get; set; }
        public DateTime Fecha { get; set; }
        /// <summary>
        /// Signed: a negative value is money owed to the employee rather than money returned.
        /// </summary>
        public decimal Importe { get; set; }
        public uint IdMetodo { get; set; }
        public string Cheque { get; set; }
        /// <summary>
        /// DateTime is a value type, so an unset application date reads as DateTime.MinValue, not
        /// null.
        /// </summary>
        public DateTime FechaAplicacion { get; set; }
        public StatusDevolucion Status { get; set; }
    }

    /// <summary>Given to employees in table CentroCostoPersonal.</summary>
    public class CentroCosto
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public Status Status { get; set; }
    }

    /// <summary>
    /// Despite its name it holds Gasto items, the same element type a List&lt;Gasto&gt; would hold.
    /// </summary>
    public class GastosComprobante : List<Gasto>
    {
        public GastosComprobante() { }

        public GastosComprobante(int capacity) : base(capacity) { }

        public GastosComprobante(IEnumerable<Gasto> list) : base(list) { }
    }

    public class Comprobaciones : List<Comprobacion>
    {
        public Comprobaciones() { }

        public Comprobaciones(int capacity) : base(capacity) { }

        public Comprobaciones(IEnumerable<Comprobacion> list) : base(list) { }
    }

    public class ConceptosComprobacion : List<ConceptoComprobacion>
    {
        public ConceptosComprobacion() { }

        public ConceptosComprobacion(int capacity) : base(capacity) { }

        public ConceptosComprobacion(IEnumerable<ConceptoComprobacion> list) : base(list) { }
    }

    public class Prorrateos : List<Prorrateo>
    {
        public Prorrateos() { }

        public Prorrateos(int capacity) : base(capacity) { }

        public Prorrateos(IEnumerable<Prorrateo> list) : base(list) { }
    }

    public class Devoluciones : List<Devolucion>
    {
        public Devoluciones() { }

        public Devoluciones(int capacity) : base(capacity) { }

        public Devoluciones(IEnumerable<Devolucion> list) : base(list) { }
    }

    public class CentrosCosto : List<CentroCosto>
    {
        public CentrosCosto() { }

        public CentrosCosto(int capacity) : base(capacity) { }

        public CentrosCosto(IEnumerable<CentroCosto> list) : base(list) { }
    }
}
