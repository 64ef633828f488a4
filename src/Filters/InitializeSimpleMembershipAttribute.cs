/*
 * Action filter that calls ZConnectGlobals.Initialize once per application domain, on the first
 * action it filters, by building the private initializer under a shared lock.
 */
using System;
using System.Threading;
using System.Web.Mvc;
using Telnotra.Connect;

namespace Nyx.Filters
{
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
  public sealed class InitializeSimpleMembershipAttribute : ActionFilterAttribute
  {
    static private object _initializerLock = new object();

    private static SimpleMembershipInitializer _initializer;
    private static bool _isInitialized;

    public override void OnActionExecuting(ActionExecutingContext filterContext)
    {
      // Concurrent first requests all wait on the lock, so the initializer is constructed and
      // Initialize runs only once.
      LazyInitializer.EnsureInitialized(ref _initializer, ref _isInitialized, ref _initializerLock);
    }

    private class SimpleMembershipInitializer
    {
      public SimpleMembershipInitializer()
      {
        ZConnectGlobals.Initialize();
      }
    }
  }
}
