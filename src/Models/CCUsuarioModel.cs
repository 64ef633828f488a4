/*
 * Wraps the list of cost centres for a user.
 */
using Nyx.Entities;

namespace Nyx.Models
{
    public class CCUsuarioModel
    {
        /// <summary>
        /// The only constructor takes the list, so code creating this model must supply one.
        /// </summary>
        public CCUsuarioModel(CentrosCosto centros) { Centros = centros; }

        public CentrosCosto Centros { get; set; }
    }
}
