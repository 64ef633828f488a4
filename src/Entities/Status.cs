namespace Nyx.Entities
{
    /// <summary>
    /// Record status. Todos means "any status" in a filter; the code spells Activo several ways.
    /// </summary>
    public enum Status
    {
        Todos = 0,
        Activo = 1,
        Active = Activo,
        ACTIVO = Activo,
        Vigente = Activo,
        Cancelado = 2
    }
}
