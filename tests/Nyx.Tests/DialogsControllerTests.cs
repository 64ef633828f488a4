/*
 * Signs in a newly created employee and checks that both dialog actions of the MVC dialogs
 * controller render a view whose model is that user's profile.
 */
using System.Web.Mvc;
using Nyx.Controllers;
using Nyx.Models;
using Xunit;

namespace Nyx.Tests
{
    public class DialogsControllerTests
    {
        [Fact]
        public void Dialogs_ShowTheSignedInUser()
        {
            var login = Web.NuevoEmpleado();
            Web.SignIn(login);
            var dialogs = new DialogsController();
            foreach (var result in new[] { dialogs.Dialog1(), dialogs.CambioPrecios() })
                Assert.Equal(login, Assert.IsType<UserProfile>(((ViewResult)result).Model).NickName);
        }
    }
}
