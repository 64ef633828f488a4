using System.Collections.Generic;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>Customers, wholesale customers and prospects, company names, and their addresses.</summary>
    public static partial class BMCommon
    {
        // Customers proper: a wholesale row that is still a prospect is not a customer yet.
        const string SqlClientes = "SELECT c.* FROM Cliente c LEFT JOIN ClienteMayoreo m ON m.Id = c.Id WHERE NOT COALESCE(m.Prospecto, 0)";
        const string SqlMayoreo = "SELECT c.*, m.Contacto, m.Prospecto FROM Cliente c JOIN ClienteMayoreo m ON m.Id = c.Id";
        const string FiltroClientes = " AND (@tipo = 0 OR c.Tipo = @tipo) AND (@status = 0 OR c.Status = @status)"
            + " AND (c.Nombre LIKE @texto OR c.Rfc LIKE @texto OR c.Telefono LIKE @texto OR c.Celular LIKE @texto)";

        const string OrdenNombre = " ORDER BY Nombre, Id";

        static string Texto(string criterio)
        {
            return "%" + (criterio ?? "").Trim() + "%";
        }

        // Company names

        public static RazonSocial ObtenerRazonSocial(uint id)
        {
            return Db.PorId<RazonSocial>("RazonSocial", id);
        }

        public static RazonesSociales ObtenerRazonesSociales(Status status, uint pagina, uint registros)
        {
            return BuscarRazonesSociales(null, status, pagina, registros);
        }

        public static RazonesSociales ObtenerRazonesSocialesPorCliente(uint idCliente, Status status)
        {
            return new RazonesSociales(Db.Query<RazonSocial>("SELECT r.* FROM RazonSocial r JOIN ClienteRazonSocial cr ON cr.IdRazonSocial = r.Id"
                + " WHERE cr.IdCliente = @idCliente AND (@status = 0 OR r.Status = @status) ORDER BY r.Nombre", new { idCliente, status }));
        }

        /// <summary>Company names whose name or tax id contains criterio.</summary>
        public static RazonesSociales BuscarRazonesSociales(string criterio, Status status, uint pagina, uint registros)
        {
            return new RazonesSociales(Db.Query<RazonSocial>("SELECT * FROM RazonSocial WHERE (@status = 0 OR Status = @status)"
                + " AND (Nombre LIKE @texto OR Rfc LIKE @texto)" + OrdenNombre, new { status, texto = Texto(criterio) }, pagina, registros));
        }

        public static bool GuardarRazonSocial(RazonSocial registro)
        {
            return Db.Save(registro, "RazonSocial");
        }

        public static RazonSocial CancelarRazonSocial(uint id)
        {
            Db.Cancel("RazonSocial", id);
            return ObtenerRazonSocial(id);
        }

        public static RazonesSociales CancelarRazonesSociales(uint[] ids)
        {
            return new RazonesSociales(Db.Cancel<RazonSocial>("RazonSocial", ids));
        }

        /// <summary>Links the company name to the customer; false when either does not exist.</summary>
        public static bool AsignarRazonSocialCliente(uint idCliente, uint idRazonSocial)
        {
            return Db.Vincular("Cliente", idCliente, "RazonSocial", idRazonSocial);
        }

        public static bool EliminarRazonSocialCliente(uint idCliente, uint idRazonSocial)
        {
            return Db.Desvincular("Cliente", idCliente, "RazonSocial", idRazonSocial);
        }

        // Addresses: a Direccion row, linked to its owner (Cliente or RazonSocial) in table <owner>Lugar.

        /// <summary>Stores the address itself (a new one when Id is 0); linking it to its owner is a separate call.</summary>
        public static bool GuardarDireccion(Lugar registro)
        {
            return Db.Save(registro, "Direccion");
        }

        public static Direccion ObtenerDireccion(uint id)
        {
            return Db.PorId<Direccion>("Direccion", id);
        }

        static Lugares LugaresDe(string dueno, uint id, Status status)
        {
            return new Lugares(Db.Query<Lugar>("SELECT d.*, l.Descripcion, l.Status FROM " + dueno + "Lugar l JOIN Direccion d ON d.Id = l.IdDireccion"
                + " WHERE l.Id" + dueno + " = @id AND (@status = 0 OR l.Status = @status) ORDER BY l.Descripcion, d.Id", new { id, status }));
        }

        /// <summary>Links (or links again) the address to the owner under descripcion; false when either does not exist.</summary>
        static bool AsignarLugar(string dueno, uint id, uint idDireccion, string descripcion)
        {
            return Db.Execute("INSERT INTO " + dueno + "Lugar (Id" + dueno + ", IdDireccion, Descripcion, Status) SELECT o.Id, d.Id, @descripcion, @Activo"
                + " FROM " + dueno + " o JOIN Direccion d ON d.Id = @idDireccion WHERE o.Id = @id"
                + " ON DUPLICATE KEY UPDATE Descripcion = @descripcion, Status = @Activo", new { id, idDireccion, descripcion, Status.Activo }) > 0;
        }

        /// <summary>Removes the address from the owner: the link is kept as cancelled, so documents that name it still find it.</summary>
        static bool QuitarLugar(string dueno, uint id, uint idDireccion)
        {
            return Db.Execute("UPDATE " + dueno + "Lugar SET Status = @Cancelado WHERE Id" + dueno + " = @id AND IdDireccion = @idDireccion"
                + " AND Status <> @Cancelado", new { id, idDireccion, Status.Cancelado }) > 0;
        }

        public static Lugares ObtenerLugaresPorRazonSocial(uint idRazonSocial, Status status)
        {
            return LugaresDe("RazonSocial", idRazonSocial, status);
        }

        public static bool AsignarDireccionRazonSocial(uint idRazonSocial, uint idDireccion, string descripcion)
        {
            return AsignarLugar("RazonSocial", idRazonSocial, idDireccion, descripcion);
        }

        public static bool EliminarDireccionRazonSocial(uint idRazonSocial, uint idDireccion)
        {
            return QuitarLugar("RazonSocial", idRazonSocial, idDireccion);
        }

        public static Lugares ObtenerLugaresPorCliente(uint idCliente, Status status)
        {
            return LugaresDe("Cliente", idCliente, status);
        }

        public static bool AsignarDireccionCliente(uint idCliente, uint idDireccion, string descripcion)
        {
            return AsignarLugar("Cliente", idCliente, idDireccion, descripcion);
        }

        public static bool EliminarDireccionCliente(uint idCliente, uint idDireccion)
        {
            return QuitarLugar("Cliente", idCliente, idDireccion);
        }

        // Customers

        /// <summary>The customer's row as stored, added columns too, so that a screen that edits it saves them back.</summary>
        public static Cliente ObtenerCliente(uint id)
        {
            return Obtenerclientecel(id);
        }

        /// <summary>The customer with its added columns (the mobile phone).</summary>
        public static ClienteAddColumns Obtenerclientecel(uint id)
        {
            return Db.PorId<ClienteAddColumns>("Cliente", id);
        }

        /// <summary>A wholesale customer or prospect; null for a customer with no wholesale data.</summary>
        public static ClienteMayoreo ObtenerClienteMayoreo(uint id)
        {
            return Db.First<ClienteMayoreo>(SqlMayoreo + " WHERE c.Id = @id", new { id });
        }

        /// <summary>
        /// Any customer read as a wholesale prospect: its wholesale data when it has them, else a prospect with
        /// none yet (saving it with GuardarCliente makes it wholesale).
        /// </summary>
        public static ClienteMayoreo ObtenerProspectoMayoreo(uint id)
        {
            return Db.First<ClienteMayoreo>("SELECT c.*, m.Contacto, COALESCE(m.Prospecto, 1) AS Prospecto FROM Cliente c"
                + " LEFT JOIN ClienteMayoreo m ON m.Id = c.Id WHERE c.Id = @id", new { id });
        }

        /// <summary>Customers (not prospects) matching the filled fields of filtro: Tipo, Nombre and Rfc (contained), Status.</summary>
        public static Clientes ObtenerClientes(Cliente filtro, uint pagina, uint registros)
        {
            filtro = filtro ?? new Cliente();
            return new Clientes(Db.Query<Cliente>(SqlClientes + " AND (@tipo = 0 OR c.Tipo = @tipo) AND (@status = 0 OR c.Status = @status)"
                + " AND c.Nombre LIKE @nombre AND (@rfc = '%%' OR c.Rfc LIKE @rfc)" + OrdenNombre,
                new { tipo = filtro.Tipo, status = filtro.Status, nombre = Texto(filtro.Nombre), rfc = Texto(filtro.Rfc) }, pagina, registros));
        }

        /// <summary>Customers (not prospects) of the type and status whose name, tax id or phones contain criterio.</summary>
        public static Clientes BuscarClientes(TipoCliente tipo, string criterio, Status status, uint pagina, uint registros)
        {
            return new Clientes(Db.Query<Cliente>(SqlClientes + FiltroClientes + OrdenNombre, new { tipo, status, texto = Texto(criterio) }, pagina, registros));
        }

        public static ClientesMayoreo BuscarClientesMayoreo(TipoCliente tipo, string criterio, Status status, uint pagina, uint registros)
        {
            return new ClientesMayoreo(Db.Query<ClienteMayoreo>(SqlMayoreo + " WHERE NOT m.Prospecto" + FiltroClientes + OrdenNombre,
                new { tipo, status, texto = Texto(criterio) }, pagina, registros));
        }

        public static ClientesMayoreo BuscarProspectosClienteMayoreo(TipoCliente tipo, string criterio, Status status, uint pagina, uint registros)
        {
            return new ClientesMayoreo(Db.Query<ClienteMayoreo>(SqlMayoreo + " WHERE m.Prospecto" + FiltroClientes + OrdenNombre,
                new { tipo, status, texto = Texto(criterio) }, pagina, registros));
        }

        public static bool GuardarCliente(ClienteAddColumns registro)
        {
            return Db.Save(registro, "Cliente");
        }

        /// <summary>Stores the customer row and its wholesale row in one transaction.</summary>
        public static bool GuardarCliente(ClienteMayoreo registro)
        {
            return Db.InTransaction((cn, tx) => Db.Save(registro, "Cliente", cn, tx)
                && cn.Execute("INSERT INTO ClienteMayoreo (Id, Contacto, Prospecto) VALUES (@Id, @Contacto, @Prospecto)"
                    + " ON DUPLICATE KEY UPDATE Contacto = @Contacto, Prospecto = @Prospecto", registro, tx) > 0);
        }

        public static Cliente CancelarCliente(uint id)
        {
            Db.Cancel("Cliente", id);
            return ObtenerCliente(id);
        }

        public static Clientes CancelarClientes(uint[] ids)
        {
            return new Clientes(Db.Cancel<Cliente>("Cliente", ids));
        }
    }
}
