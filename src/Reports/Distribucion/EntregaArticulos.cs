/*
 * Named list of EntregaArticulo records that adds nothing beyond List behaviour.
 */
using System.Collections.Generic;

namespace Nyx.Reports.Distribucion
{
    public class EntregaArticulos : List<EntregaArticulo>
    {
    }
}
