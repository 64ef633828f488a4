/*
 * Export options: an array of uint values named Sucursales and a bool AgregarDimensiones.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class ExportacionArticulosModel
    {
        public uint[] Sucursales { get; set; }
        public bool AgregarDimensiones { get; set; }

    }
}
