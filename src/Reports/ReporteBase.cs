using System.Linq;
using Telerik.Reporting;

namespace Nyx.Reports
{
    /// <summary>
    /// The base of the report classes: declares the parameters a report takes (names separated by spaces) and puts its
    /// sub-reports (its SubReport fields, made with Sub) among its items, so that they are rendered with it.
    /// </summary>
    public class ReporteBase : Report
    {
        /// <summary>The parameters that AgregarParametrosGenericos sets.</summary>
        protected const string Genericos = "SucursalActiva Version Usuario Puesto ";

        /// <summary>The parameters that AgregarParametrosGenericos adds with agregarAppInfo.</summary>
        protected const string AppInfo = "Empresa Direccion Telefonos Aplicacion ";

        protected ReporteBase(string parametros = "")
        {
            foreach (var p in parametros.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                ReportParameters.Add(p, ReportParameterType.String, null);
            foreach (var f in GetType().GetFields().Where(f => f.FieldType == typeof(SubReport)))
                Items.Add((SubReport)f.GetValue(this));
        }

        /// <summary>A sub-report titled titulo, hosting reporte (a plain one when not given).</summary>
        protected static SubReport Sub(string titulo, Report reporte = null)
        {
            return new SubReport { Name = titulo, Report = reporte ?? new Report { Name = titulo } };
        }
    }
}
