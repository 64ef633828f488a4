/*
 * Describes an article's stock in a branch and three richer views of it. One adds the model and
 * description, and two siblings built on that one add either the price or the branch name, so no
 * type carries both. Each view has its own list type.
 */
using System.Collections.Generic;

namespace Nyx.Entities
{
    /// <summary>The stock of an article in a branch.</summary>
    public class Existencia
    {
        public uint IdSucursal { get; set; }
        public uint IdArticulo { get; set; }
        /// <summary>
        /// A uint, so stock below zero cannot be represented.
        /// </summary>
        public uint Cantidad { get; set; }
    }

    /// <summary>A stock with the article's model and description.</summary>
    public class ExistenciaArticulo : Existencia
    {
        public string Modelo { get; set; }
        public string Descripcion { get; set; }
    }

    /// <summary>A stock with the article's price in the branch's region.</summary>
    public class ExistenciaArticuloPrecio : ExistenciaArticulo
    {
        public decimal Precio { get; set; }
    }

    /// <summary>A stock with the article and the branch named.</summary>
    public class ExistenciaDescripcion : ExistenciaArticulo
    {
        public string Sucursal { get; set; }
    }

    /// <summary>
    /// List&lt;T&gt; is invariant, so an ExistenciaArticulos cannot be passed where Existencias is
    /// expected, even though its items derive from Existencia.
    /// </summary>
    public class Existencias : List<Existencia>
    {
        public Existencias() { }

        public Existencias(int capacity) : base(capacity) { }

        public Existencias(IEnumerable<Existencia> list) : base(list) { }
    }

    public class ExistenciaArticulos : List<ExistenciaArticulo>
    {
        public ExistenciaArticulos() { }

        public ExistenciaArticulos(int capacity) : base(capacity) { }

        public ExistenciaArticulos(IEnumerable<ExistenciaArticulo> list) : base(list) { }
    }

    public class ExistenciaArticulosPrecio : List<ExistenciaArticuloPrecio>
    {
        public ExistenciaArticulosPrecio() { }

        public ExistenciaArticulosPrecio(int capacity) : base(capacity) { }

        public ExistenciaArticulosPrecio(IEnumerable<ExistenciaArticuloPrecio> list) : base(list) { }
    }

    public class ExistenciasDescripcion : List<ExistenciaDescripcion>
    {
        public ExistenciasDescripcion() { }

        public ExistenciasDescripcion(int capacity) : base(capacity) { }

        public ExistenciasDescripcion(IEnumerable<ExistenciaDescripcion> list) : base(list) { }
    }
}
