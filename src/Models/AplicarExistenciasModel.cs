/*
 * Pairs an array of unsigned ids with one SeriesArticulos entity in a single object; the array is
 * null until assigned.
 */
namespace Nyx.Models
{
    public class AplicarExistenciasModel
    {
        public uint[] Ids { get; set; }
        public Nyx.Entities.SeriesArticulos Series { get; set; }
    }
}
