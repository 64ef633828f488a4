namespace Nyx.Entities
{
    /// <summary>A device registered to sign in from; its key travels in the sign-in request.</summary>
    public class Dispositivo
    {
        public uint Id { get; set; }
        public string Clave { get; set; }
        public string Descripcion { get; set; }
        public Status Status { get; set; }
    }
}
