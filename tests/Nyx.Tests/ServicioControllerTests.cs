/*
 * Checks that the service screens give the view their kind, 1 for customer orders and 2 for store
 * orders, and that the request and follow-up screens get a UserProfile as model.
 */
using System.Web.Mvc;
using Nyx.Controllers;
using Nyx.Models;
using Xunit;

namespace Nyx.Tests
{
    public class ServicioControllerTests
    {
        [Fact]
        public void Screens_OrdersOfCustomersOrOfTheStore()
        {
            Web.SignIn();
            var c = new ServicioController();
            Assert.Equal(1, ((ViewResult)c.OrdenServicioCliente()).ViewBag.Tipo);
            Assert.Equal(2, ((ViewResult)c.OrdenServicioTienda()).ViewBag.Tipo);
            foreach (var r in new[] { c.Solicitud(), c.Seguimiento() }) Assert.IsType<UserProfile>(((ViewResult)r).Model);
        }
    }
}
