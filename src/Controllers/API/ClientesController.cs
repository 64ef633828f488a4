/*
 * Exposes customers, their razon social records and the addresses of both over HTTP, with each
 * action handing its arguments to a static BMCommon method. Saves return the submitted record on
 * success and null on failure. Address saves run as two calls: store the address, then link it to
 * its owner. The info actions assemble a customer, its active razon social records and each one's
 * active addresses from several lookups. Bulk cancel actions take ids through normal binding or,
 * when that yields null, from the raw query string.
 */
using System.Net.Http;
using System.Web;
using System.Web.Http;
using Nyx.DataLibrary;
using Nyx.Entities;
using Nyx.Models;
using Telnotra.Helpers;
using Telnotra.Security;

namespace Nyx.Controllers.API
{
    /// <summary>
    /// Every action here sits behind TelnotraAuthorizeAPI, so that filter decides before any
    /// BMCommon call runs.
    /// </summary>
    [TelnotraAuthorizeAPI]
    public class ClientesController : ApiController
    {
        [HttpGet]
        [ActionName("ObtenerRazon")]
        public RazonSocial ObtenerRazon(uint id)
        {
            return BMCommon.ObtenerRazonSocial(id);
        }
        [HttpGet]
        [ActionName("ObtenerRazones")]
        public RazonesSociales ObtenerRazones(Status status)
        {
            // The two trailing arguments are fixed at 0 here and in the search actions below, so
            // these endpoints give callers no way to set them.
            return BMCommon.ObtenerRazonesSociales(status, 0, 0);
        }
        [HttpGet]
        [ActionName("ObtenerRazonesPorCliente")]
        public RazonesSociales ObtenerRazonesPorCliente(uint idCliente, Status status)
        {
            // status is passed through, so callers can ask for records in any Status, not only
            // active ones.
            return BMCommon.ObtenerRazonesSocialesPorCliente(idCliente, status);
        }
        [HttpGet]
        [ActionName("ObtenerDireccionesPorRazonSocial")]
        public Entities.Lugares ObtenerDireccionesPorRazonSocial(uint idRazonSocial, Entities.Status status)
        {
            return BMCommon.ObtenerLugaresPorRazonSocial(idRazonSocial, status);
        }
        [HttpGet]
        [ActionName("BuscarRazonesSociales")]
        public RazonesSociales BuscarRazonesSociales(string criterio, Status status)
        {
            return BMCommon.BuscarRazonesSociales(criterio, status, 0, 0);
        }
        [HttpPost]
        [ActionName("GuardarRazon")]
        public RazonSocial GuardarRazon(RazonSocial registro)
        {
            // Echoes the posted record when GuardarRazonSocial reports success and returns null
            // otherwise, so a failed save reaches the client as an empty result rather than an
            // error.
            return BMCommon.GuardarRazonSocial(registro)
                ? registro
                : null;
        }

        [HttpGet]
        [ActionName("CancelarRazon")]
        public RazonSocial CancelarRazon(uint id)
        {
            return BMCommon.CancelarRazonSocial(id);
        }

        [HttpGet]
        [ActionName("CancelarVariasRazones")]
        public RazonesSociales CancelarVariasRazones(uint[] ids)
        {
            // Without FromUri, Web API reads an array parameter from the body, which a GET lacks,
            // so ids can arrive null. In that case the first query-string value, whatever its key,
            // is parsed with FromStringToUIntArray. With no query string at all, null is passed
            // on.
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0)
                ids = HttpContext.Current.Request.QueryString[0].FromStringToUIntArray();
            return BMCommon.CancelarRazonesSociales(ids);
        }
        [HttpGet]
        [ActionName("AsignarRazonSocial")]
        public RazonSocial AsignarRazonSocial(uint idCliente, uint idRazonSocial)
        {
            // On a successful link the razon social is reloaded by id and returned; on failure
            // null comes back without a second lookup.
            return BMCommon.AsignarRazonSocialCliente(idCliente, idRazonSocial)
                ? BMCommon.ObtenerRazonSocial(idRazonSocial)
                : null;
        }
        [HttpGet]
        [ActionName("DesasignarRazonSocial")]
        public bool DesasignarRazonSocial(uint idCliente, uint idRazonSocial)
        {
            return BMCommon.EliminarRazonSocialCliente(idCliente, idRazonSocial);
        }
        [HttpPost]
        [ActionName("GuardarDireccionRazon")]
        public Lugar GuardarDireccionRazon(RazonSocialDireccionModel info)
        {
            // The address must be saved first because its Id is needed for the link; if the save
            // or the link fails null is returned.
            if (!BMCommon.GuardarDireccion(info.Lugar))
                return null;
            // A failed link leaves the address stored by GuardarDireccion in place; nothing in
            // this method removes it.
            if (!BMCommon.AsignarDireccionRazonSocial(info.Razon.Id, info.Lugar.Id, info.Lugar.Descripcion))
                return null;
            return info.Lugar;
        }
        [HttpGet]
        [ActionName("EliminarDireccionRazon")]
        public bool EliminarDireccionRazon(uint idrazon, uint iddireccion)
        {
            return BMCommon.EliminarDireccionRazonSocial(idrazon, iddireccion);
        }

        [HttpGet]
        [ActionName("ObtenerCliente")]
        public Cliente ObtenerCliente(uint id)
        {
            return BMCommon.ObtenerCliente(id);
        }

        [HttpGet]
        [ActionName("ObtenerClienteMayoreo")]
        public ClienteMayoreo ObtenerClienteMayoreo(uint id)
        {
            return BMCommon.ObtenerClienteMayoreo(id);
        }

        [HttpGet]
        [ActionName("ObtenerInfoCliente")]
        public ClienteInfoModel ObtenerInfoCliente(uint id)
        {
            // The status is fixed to Active for both the razon social records and their addresses,
            // so inactive ones never appear in this reply.
            var m = new ClienteInfoModel()
            {
                Cliente = BMCommon.ObtenerCliente(id),
                Razones = BMCommon.ObtenerRazonesSocialesPorCliente(id, Status.Active)
            };
            // Each razon social costs one more lookup for its addresses: a customer with 3 of them
            // leads to 1 + 1 + 3 = 5 BMCommon calls.
            foreach (var razon in m.Razones)
            {
                razon.Direcciones = BMCommon.ObtenerLugaresPorRazonSocial(razon.Id, Status.Active);
            }
            return m;
        }
        [HttpGet]
        [ActionName("ObtenerInfoClienteMayoreo")]
        public ClienteMayoreoInfoModel ObtenerInfoClienteMayoreo(uint id)
        {
            // The customer part comes from ObtenerProspectoMayoreo rather than
            // ObtenerClienteMayoreo, and Obtenerclientecel is loaded with the same id. The razon
            // social and address loop matches ObtenerInfoCliente.
            var m = new ClienteMayoreoInfoModel()
            {
                Cliente = BMCommon.ObtenerProspectoMayoreo(id),
                Clientecel = BMCommon.Obtenerclientecel(id),
                Razones = BMCommon.ObtenerRazonesSocialesPorCliente(id, Status.Active)
            };
            foreach (var razon in m.Razones)
            {
                razon.Direcciones = BMCommon.ObtenerLugaresPorRazonSocial(razon.Id, Status.Active);
            }
            return m;
        }

        /// <summary>
        /// This is a GET bound to a complex model, so [FromUri] has Web API bind it from the query
        /// string (Cliente.Nombre=...&amp;Pagina=1&amp;Registros=20).
        /// </summary>
        [HttpGet]
        [ActionName("ObtenerClientes")]
        public Clientes ObtenerClientes([FromUri] ClienteModel request)
        {
            return BMCommon.ObtenerClientes(request.Cliente, request.Pagina, request.Registros);
        }

        [HttpGet]
        [ActionName("BuscarClientes")]
        public Clientes BuscarClientes(TipoCliente tipo, string criterio, Status status)
        {
            return BMCommon.BuscarClientes(tipo, criterio, status, 0, 0);
        }

        [HttpGet]
        [ActionName("BuscarClientesMayoreo")]
        public ClientesMayoreo BuscarClientesMayoreo(TipoCliente tipo, string criterio, Status status)
        {
            return BMCommon.BuscarClientesMayoreo(tipo, criterio, status, 0, 0);
        }
        [HttpGet]
        [ActionName("BuscarProspectosClienteMayoreo")]
        public ClientesMayoreo BuscarProspectosClienteMayoreo(TipoCliente tipo, string criterio, Status status)
        {
            return BMCommon.BuscarProspectosClienteMayoreo(tipo, criterio, status, 0, 0);
        }
        /// <summary>
        /// ClienteAddColumns serves as both the posted body and the reply; on a failed save the
        /// reply is null.
        /// </summary>
        [HttpPost]
        [ActionName("GuardarCliente")]
        public ClienteAddColumns GuardarCliente(ClienteAddColumns registro)
        {
            return BMCommon.GuardarCliente(registro)
                ? registro
                : null;
        }
        [HttpPost]
        [ActionName("GuardarClienteMayoreo")]
        public ClienteMayoreo GuardarClienteMayoreo(ClienteMayoreo registro)
        {
            // Calls BMCommon.GuardarCliente, the same name the regular customer save uses, but
            // with a ClienteMayoreo argument; success echoes the record and failure returns null.
            return BMCommon.GuardarCliente(registro)
                ? registro
                : null;
        }

        [HttpGet]
        [ActionName("CancelarCliente")]
        public Cliente CancelarCliente(uint id)
        {
            return BMCommon.CancelarCliente(id);
        }
        [HttpGet]
        [ActionName("CancelarClientes")]
        public Clientes CancelarClientes(uint[] ids)
        {
            // Same fallback as CancelarVariasRazones: a null ids array is rebuilt from the first
            // query-string value, if there is one.
            if (ids == null && HttpContext.Current.Request.QueryString.Count > 0)
                ids = HttpContext.Current.Request.QueryString[0].FromStringToUIntArray();
            return BMCommon.CancelarClientes(ids);
        }
        [HttpGet]
        [ActionName("ObtenerDireccionesPorCliente")]
        public Entities.Lugares ObtenerDireccionesPorCliente(uint idCliente, Status status)
        {
            return BMCommon.ObtenerLugaresPorCliente(idCliente, status);
        }

        [HttpPost]
        [ActionName("GuardarDireccionCliente")]
        public Lugar GuardarDireccionCliente(ClienteDireccionModel info)
        {
            // As with company name addresses, the address is saved before it is linked to the
            // customer, and a failed link returns null.
            if (!BMCommon.GuardarDireccion(info.Lugar))
                return null;
            // The customer is identified only by info.Cliente.Id, and the address description is
            // stored with the link as well as on the address.
            if (!BMCommon.AsignarDireccionCliente(info.Cliente.Id, info.Lugar.Id, info.Lugar.Descripcion))
                return null;
            return info.Lugar;
        }
        [HttpGet]
        [ActionName("EliminarDireccionCliente")]
        public bool EliminarDireccionCliente(uint idcliente, uint iddireccion)
        {
            return BMCommon.EliminarDireccionCliente(idcliente, iddireccion);
        }
    }
}
