using System;
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>Kind of policy (the sale type it serves); Ninguna means "any" in a filter.</summary>
    public enum TipoPolitica
    {
        Ninguna = 0,
        Credito = 1,
        Cotizacion = 2,
        Apartado = 3,
        Clasificador = 4
    }

    /// <summary>
    /// A credit policy: its term, payment period, credit form and the price type it sells at. Clase is the
    /// policy set it belongs to, the letter of its screen: "P" purchases, "V" retail, "C" wholesale.
    /// </summary>
    public class PoliticaCredito
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public TipoPolitica Tipo { get; set; }
        public string Clase { get; set; }
        public uint IdPlazo { get; set; }
        public uint IdPeriodo { get; set; }
        public uint IdFormaCredito { get; set; }
        public uint IdPrecio { get; set; }
        public DateTime Fecha { get; set; }
        public Status Status { get; set; }
    }

    public class PoliticasCredito : List<PoliticaCredito>
    {
        public PoliticasCredito() { }

        public PoliticasCredito(int capacity) : base(capacity) { }

        public PoliticasCredito(IEnumerable<PoliticaCredito> list) : base(list) { }
    }
}
