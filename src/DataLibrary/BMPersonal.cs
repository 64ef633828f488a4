using Nyx.DataLibrary.Common;
using Nyx.Entities;
using Telnotra.Security;

namespace Nyx.DataLibrary
{
    public static class BMPersonal
    {
        /// <summary>The employee with its Puesto, or null.</summary>
        public static Empleado ObtenerEmpleado(uint id)
        {
            var empleado = Db.PorId<Empleado>("Empleado", id);
            if (empleado != null && empleado.IdPuesto != 0) empleado.Puesto = BMRecursosHumanos.ObtenerPuesto(empleado.IdPuesto);
            return empleado;
        }

        /// <summary>Employees matching the options: part of Nombre, Status, IdDepartamento, IdPuesto (empty / 0 = any).</summary>
        public static Empleados ObtenerEmpleados(Empleado opciones)
        {
            opciones = opciones ?? new Empleado();
            return new Empleados(Db.Query<Empleado>("SELECT * FROM Empleado WHERE (@Status = 0 OR Status = @Status)"
                + " AND (@IdDepartamento = 0 OR IdDepartamento = @IdDepartamento) AND (@IdPuesto = 0 OR IdPuesto = @IdPuesto)"
                + " AND (@Nombre IS NULL OR Nombre LIKE CONCAT('%', @Nombre, '%')) ORDER BY Nombre",
                new { opciones.Status, opciones.IdDepartamento, opciones.IdPuesto, Nombre = string.IsNullOrEmpty(opciones.Nombre) ? null : opciones.Nombre }));
        }

        /// <summary>The active employees assigned to the branch.</summary>
        public static Empleados ObtenerEmpleadosPorSucursal(uint idSucursal)
        {
            return new Empleados(Db.Query<Empleado>("SELECT e.* FROM Empleado e JOIN SucursalPersonal sp ON sp.IdPersonal = e.Id"
                + " WHERE sp.IdSucursal = @idSucursal AND e.Status = @Activo ORDER BY e.Nombre", new { idSucursal, Status.Activo }));
        }

        /// <summary>The active employees who may authorize expenses.</summary>
        public static Empleados ObtenerPersonalAutorizaGasto()
        {
            return new Empleados(Db.Query<Empleado>("SELECT * FROM Empleado WHERE AutorizaGasto = 1 AND Status = @Activo ORDER BY Nombre", new { Status.Activo }));
        }

        public static bool GuardarEmpleado(Empleado registro)
        {
            return Db.Save(registro, "Empleado");
        }

        public static bool CancelarEmpleado(uint id)
        {
            return Db.Cancel("Empleado", id);
        }

        public static Empleados CancelarEmpleados(uint[] ids)
        {
            return new Empleados(Db.Cancel<Empleado>("Empleado", ids));
        }

        /// <summary>Sets the password of an active employee's login in the framework's store; false when there is no such employee.</summary>
        public static bool CambiarContraseña(string login, string password)
        {
            return ObtenerEmpleadoPorLogin(login) != null && TelnotraMembershipManager.SetPassword(login, password);
        }

        public static Empleado ObtenerEmpleadoPorLogin(string login)
        {
            return Db.First<Empleado>("SELECT * FROM Empleado WHERE Login = @login AND Status = @Activo", new { login, Status.Activo });
        }

        public static Dispositivo ObtenerDispositivoPorClaveStatus(string clave, Status status)
        {
            return Db.First<Dispositivo>("SELECT * FROM Dispositivo WHERE Clave = @clave AND (@status = 0 OR Status = @status)",
                new { clave, status });
        }

        /// <summary>The employee of the current passport; 0 when nobody is signed in.</summary>
        public static uint ObtenerIdEmpleadoEnSesion()
        {
            var passport = TelnotraMembershipManager.GetCurrentPassport();
            return passport != null && passport.IsValid ? passport.UserId : 0;
        }

        public static Empleado ObtenerEmpleadoEnSesion()
        {
            return ObtenerEmpleado(ObtenerIdEmpleadoEnSesion());
        }

        /// <summary>Today's last clock-in of the signed-in employee, or null.</summary>
        public static Asistencia ObtenerEntrada()
        {
            return Db.First<Asistencia>("SELECT * FROM Asistencia WHERE IdEmpleado = @id AND Entrada >= CURDATE() ORDER BY Entrada DESC, Id DESC LIMIT 1",
                new { id = ObtenerIdEmpleadoEnSesion() });
        }

        /// <summary>Clocks the signed-in employee in; false when nobody is signed in or they are in already.</summary>
        public static bool GuardarAsistenciaEntrada(string observaciones)
        {
            var id = ObtenerIdEmpleadoEnSesion();
            var entrada = ObtenerEntrada();
            if (id == 0 || (entrada != null && entrada.Salida == null)) return false;
            return Db.Execute("INSERT INTO Asistencia (IdEmpleado, Entrada, ObservacionesEntrada) VALUES (@id, NOW(), @observaciones)",
                new { id, observaciones }) > 0;
        }

        /// <summary>Clocks the signed-in employee out of today's open clock-in; false when there is none.</summary>
        public static bool GuardarAsistenciaSalida(MotivoAsistencia motivo, string observaciones)
        {
            var entrada = ObtenerEntrada();
            if (entrada == null || entrada.Salida != null) return false;
            return Db.Execute("UPDATE Asistencia SET Salida = NOW(), Motivo = @motivo, ObservacionesSalida = @observaciones WHERE Id = @Id",
                new { entrada.Id, motivo, observaciones }) > 0;
        }
    }
}
