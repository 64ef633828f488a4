#region Information
/*
***************************************************************************
* Controlador para los métodos API Rest de la entidad IVA  *
**************************************************************************
*/
#endregion

#region Using
using System.Security.Cryptography;
using System.Web;
using System.Web.Http;

using Nyx.Entities;
using Nyx.DataLibrary;
using Nyx.Models;
using Nyx.Helpers;
using Telnotra.Security;
#endregion
#region File
namespace Nyx.Controllers.API
{
    /// <summary>
    /// Exposes a single read action that returns a page of IVA percentages filtered by status,
    /// delegating to BMCommon.
    /// </summary>
    [TelnotraAuthorizeAPI]
    public class IVAController : ApiController
    {
        [HttpGet]
        [ActionName("ObtenerPorcentajesIVA")]
        public IVAs ObtenerPorcentajesIVA(Status status, uint pagina, uint registros)
        {
            // The Status enum binds from the query string by name or by number; paging passes
            // through unchanged.
            return BMCommon.ObtenerPorcentajesIVA(status, pagina, registros);
        }
    }
}
#endregion
