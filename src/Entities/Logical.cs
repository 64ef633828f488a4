namespace Nyx.Entities
{
    /// <summary>A yes/no value; None means "any" in a filter. The code spells yes and no several ways.</summary>
    public enum Logical
    {
        None = 0,
        Si = 1,
        SI = Si,
        Yes = Si,
        True = Si,
        Verdadero = Si,
        No = 2,
        False = No,
        Falso = No
    }
}
