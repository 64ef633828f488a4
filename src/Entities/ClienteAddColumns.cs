namespace Nyx.Entities
{
    /// <summary>A customer with the columns added later to its table (the mobile phone).</summary>
    public class ClienteAddColumns : Cliente
    {
        public string Celular { get; set; }
    }
}
