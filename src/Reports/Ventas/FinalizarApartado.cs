namespace Nyx.Reports.Ventas
{
    /// <summary>The finish of a layaway (data source: Nyx.Entities.Venta): its amount and what was paid before, in words too.</summary>
    public class FinalizarApartado : ReporteBase
    {
        public FinalizarApartado() : base(Genericos + AppInfo + "Cliente Importe ImporteLetras Abono AbonoLetras Elaboro") { }
    }
}
