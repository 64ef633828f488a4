namespace Nyx.Reports.ServicioTecnico
{
    /// <summary>The service order (data source: Nyx.Entities.OrdenServicio).</summary>
    public class OrdenServicio : ReporteBase
    {
        public OrdenServicio() : base(Genericos + "Sucursal SucursalServicio Elaboro Caso FechaReporte") { }
    }
}
