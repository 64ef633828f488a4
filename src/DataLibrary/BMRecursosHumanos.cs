using System.Collections.Generic;
using System.Linq;
using Dapper;
using Nyx.DataLibrary.Common;
using Nyx.Entities;

namespace Nyx.DataLibrary
{
    /// <summary>Departments and positions. Neither can be cancelled while an active employee is linked to it.</summary>
    public static class BMRecursosHumanos
    {
        #region Departamentos
        public static Departamento ObtenerDepartamento(uint id)
        {
            return Db.PorId<Departamento>("Departamento", id);
        }

        public static Departamentos ObtenerDepartamentos(Status status)
        {
            return new Departamentos(Db.Query<Departamento>("SELECT * FROM Departamento WHERE (@status = 0 OR Status = @status) ORDER BY Nombre", new { status }));
        }

        /// <summary>The department of the employee (none or one).</summary>
        public static Departamentos ObtenerDepartamentosPorEmpleado(uint id)
        {
            return new Departamentos(Db.Query<Departamento>("SELECT d.* FROM Departamento d JOIN Empleado e ON e.IdDepartamento = d.Id WHERE e.Id = @id", new { id }));
        }

        public static bool GuardarDepartamento(Departamento registro)
        {
            return Db.Save(registro, "Departamento");
        }

        public static bool CancelarDepartamento(uint id)
        {
            return CancelarSinPersonal("Departamento", "IdDepartamento", new[] { id }).Count > 0;
        }

        /// <summary>The departments of ids as they now stand; RegistrosModificados lists those cancelled.</summary>
        public static Departamentos CancelarDepartamentos(uint[] ids)
        {
            var cancelados = CancelarSinPersonal("Departamento", "IdDepartamento", ids);
            var resultado = new Departamentos(ids == null ? new Departamento[0] : ids.Select(ObtenerDepartamento).Where(d => d != null));
            resultado.RegistrosModificados.AddRange(cancelados);
            return resultado;
        }
        #endregion

        #region Puestos
        public static Puesto ObtenerPuesto(uint id)
        {
            return Db.PorId<Puesto>("Puesto", id);
        }

        public static Puestos ObtenerPuestos(Status status)
        {
            return new Puestos(Db.Query<Puesto>("SELECT * FROM Puesto WHERE (@status = 0 OR Status = @status) ORDER BY Nombre", new { status }));
        }

        /// <summary>The position of the employee (none or one).</summary>
        public static Puestos ObtenerPuestosPorEmpleado(uint id)
        {
            return new Puestos(Db.Query<Puesto>("SELECT p.* FROM Puesto p JOIN Empleado e ON e.IdPuesto = p.Id WHERE e.Id = @id", new { id }));
        }

        public static bool GuardarPuesto(Puesto registro)
        {
            return Db.Save(registro, "Puesto");
        }

        public static bool CancelarPuesto(uint id)
        {
            return CancelarSinPersonal("Puesto", "IdPuesto", new[] { id }).Count > 0;
        }

        /// <summary>The positions of ids as they now stand; RegistrosModificados lists those cancelled.</summary>
        public static Puestos CancelarPuestos(uint[] ids)
        {
            var cancelados = CancelarSinPersonal("Puesto", "IdPuesto", ids);
            var resultado = new Puestos(ids == null ? new Puesto[0] : ids.Select(ObtenerPuesto).Where(p => p != null));
            resultado.RegistrosModificados.AddRange(cancelados);
            return resultado;
        }
        #endregion

        /// <summary>
        /// Cancels, in one transaction, the rows of tabla among ids that no active employee is linked to
        /// through the Empleado column campo; returns the ids cancelled.
        /// </summary>
        static List<uint> CancelarSinPersonal(string tabla, string campo, uint[] ids)
        {
            var cancelados = new List<uint>();
            if (ids == null || ids.Length == 0) return cancelados;
            Db.InTransaction((cn, tx) =>
            {
                cancelados.AddRange(cn.Query<uint>("SELECT Id FROM " + tabla + " t WHERE Id IN @ids AND NOT EXISTS"
                    + " (SELECT 1 FROM Empleado e WHERE e." + campo + " = t.Id AND e.Status = @Activo)", new { ids, Status.Activo }, tx));
                if (cancelados.Count > 0)
                    cn.Execute("UPDATE " + tabla + " SET Status = @Cancelado WHERE Id IN @cancelados", new { Status.Cancelado, cancelados }, tx);
                return true;
            });
            return cancelados;
        }
    }
}
