using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>Kind of credit form; Todos means "any" in a filter.</summary>
    public enum TipoFormaCredito
    {
        Todos = 0,
        Credito = 1,
        Clasificador = 2
    }

    /// <summary>How a credit is granted: whether it charges interest and commission, and freight apart.</summary>
    public class FormaCredito
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        public TipoFormaCredito Tipo { get; set; }
        public Logical Intereses { get; set; }
        public Logical Comision { get; set; }
        public Logical FleteAparte { get; set; }
        public Status Status { get; set; }
    }

    public class FormasCredito : List<FormaCredito>
    {
        public FormasCredito() { }

        public FormasCredito(int capacity) : base(capacity) { }

        public FormasCredito(IEnumerable<FormaCredito> list) : base(list) { }
    }
}
