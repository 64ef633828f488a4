namespace Nyx.Entities
{
    /// <summary>A postal address; customers and company names hold theirs as Lugar links.</summary>
    public class Direccion
    {
        public uint Id { get; set; }
        public string Calle { get; set; }
        public string NumeroExterior { get; set; }
        public string NumeroInterior { get; set; }
        public string Colonia { get; set; }
        public string CodigoPostal { get; set; }
        public uint IdCiudad { get; set; }
    }
}
