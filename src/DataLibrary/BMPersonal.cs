using Nyx.DataLibrary.Common;
using Nyx.Entities;
using Telnotra.Security;

namespace Nyx.DataLibrary
{
    public static class BMPersonal
    {
        public static Empleado ObtenerEmpleado(uint id)
        {
            return Db.First<Empleado>("SELECT * FROM Empleado WHERE Id = @id", new { id });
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
    }
}
