namespace Nyx.DataLibrary
{
    public static partial class BMCommon
    {
    }
}
