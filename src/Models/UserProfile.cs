using Nyx.DataLibrary;

namespace Nyx.Models
{
    /// <summary>
    /// The signed-in employee as the screens show it.
    /// </summary>
    public class UserProfile
    {
        public uint Id { get; set; }
        public string Nombre { get; set; }
        /// <summary>The login; also names the avatar picture.</summary>
        public string NickName { get; set; }

        /// <summary>Built from the current passport; null when nobody is signed in.</summary>
        public static UserProfile Current
        {
            get
            {
                var empleado = BMPersonal.ObtenerEmpleadoEnSesion();
                if (empleado == null) return null;
                return new UserProfile { Id = empleado.Id, Nombre = empleado.Nombre, NickName = empleado.Login };
            }
        }
    }
}
