namespace WELRIFEN.V33
{
    /// <summary>A document a payment of the payments supplement pays (Pago.DoctoRelacionado).</summary>
    public class DoctoRelacionado { }

    /// <summary>The taxes of a payment of the payments supplement (Pago.Impuestos).</summary>
    public class Impuestos { }
}
