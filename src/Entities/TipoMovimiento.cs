namespace Nyx.Entities
{
    /// <summary>Direction of a stock movement; Todos means "any" in a filter.</summary>
    public enum TipoMovimiento
    {
        Todos = 0,
        Entrada = 1,
        Salida = 2
    }
}
