// Stand-in for CrystalDecisions (Crystal Reports), a plain renderer: the .rpt layout is not read (its
// file name becomes the title); exporting writes the rows of the data source (the DataSet's tables,
// e.g. "DataTable1", or a DataTable or list) to a PDF at the path asked, through Nyx.Stubs.Pdf.
using System;
using System.IO;
using Nyx.Stubs;

namespace CrystalDecisions.Shared
{
    public enum ExportFormatType { PortableDocFormat }
}

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument : IDisposable
    {
        string nombre;
        object datos;

        public void Load(string filename)
        {
            nombre = Path.GetFileNameWithoutExtension(filename);
        }

        public void SetDataSource(object dataSet)
        {
            datos = dataSet;
        }

        public void ExportToDisk(CrystalDecisions.Shared.ExportFormatType formatType, string fileName)
        {
            Pdf.Guardar(fileName, nombre, null, Tabla.De(nombre, datos));
        }

        public void Close()
        {
            datos = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
