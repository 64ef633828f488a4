namespace Nyx.Entities
{
    /// <summary>Kind of person a customer is; Todos means "any kind" in a filter.</summary>
    public enum TipoCliente
    {
        Todos = 0,
        Fisica = 1,
        Moral = 2
    }
}
