using Nyx.Entities;

namespace Nyx.Models
{
    /// <summary>Extension filter with paging, or the extension and characteristic to link or unlink.</summary>
    public class ExtensionCaracteristicaModel
    {
        public Extension Extension { get; set; }
        public uint IdExtension { get; set; }
        public uint IdCaracteristica { get; set; }
        public uint Pagina { get; set; }
        public uint Registros { get; set; }
    }
}
