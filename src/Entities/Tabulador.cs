using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>A wallet tier of a policy: purchases from LimiteInferior up to LimiteSuperior credit Porcentaje to the wallet.</summary>
    public class Tabulador
    {
        public uint IdPolitica { get; set; }
        public decimal LimiteInferior { get; set; }
        public decimal LimiteSuperior { get; set; }
        public decimal Porcentaje { get; set; }
    }

    public class Tabuladores : List<Tabulador>
    {
        public Tabuladores() { }

        public Tabuladores(int capacity) : base(capacity) { }

        public Tabuladores(IEnumerable<Tabulador> list) : base(list) { }
    }
}
