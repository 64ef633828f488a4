/*
 * The constructor does all the work: it finds a display name for the passport's user, then scans
 * this program's own assembly with reflection to build the entries. The scan runs again on every
 * construction, so a new qualifying action appears in the menu with no registration.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;
using Nyx.DataLibrary;
using Nyx.Entities.Common;
using Zeion.Connect;

namespace Nyx.Models
{
    /// <summary>
    /// The menu of the passport's user: every screen of the program, that is each parameterless action of
    /// the MVC controllers other than Home and Images.
    /// </summary>
    public class UserMenu
    {
        public string Usuario { get; set; }
        public List<OpcionMenu> Opciones { get; set; }

        public UserMenu(ZConnectPassport passport)
        {
            var empleado = BMPersonal.ObtenerEmpleado(passport.UserId);
            Usuario = empleado != null ? empleado.Nombre : passport.Login;
            // An action qualifies only if it is public, declared on the controller itself rather
            // than inherited, returns an ActionResult, takes no parameters and is marked neither
            // HttpPost nor NonAction; an action returning Task<ActionResult> is therefore left
            // out. Entries sort by module, then action, so FooController.Bar gives Modulo "Foo"
            // and Url "~/Foo/Bar".
            Opciones = (from t in typeof(UserMenu).Assembly.GetTypes()
                        where typeof(Controller).IsAssignableFrom(t) && !t.IsAbstract && t.Name.EndsWith("Controller")
                        let modulo = t.Name.Substring(0, t.Name.Length - "Controller".Length)
                        where modulo != "Home" && modulo != "Images"
                        from m in t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                        where typeof(ActionResult).IsAssignableFrom(m.ReturnType) && m.GetParameters().Length == 0
                            && !m.IsDefined(typeof(HttpPostAttribute)) && !m.IsDefined(typeof(NonActionAttribute))
                        orderby modulo, m.Name
                        select new OpcionMenu { Modulo = modulo, Nombre = m.Name, Url = "~/" + modulo + "/" + m.Name }).ToList();
        }
    }
}
