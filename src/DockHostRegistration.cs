using System;

using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Docking.Shared.Com;

namespace QuareFen.Docking.Shared
{
    public static class DockHostRegistration
    {
        /// <summary>
        /// Creates the host's site for a tab and returns it as the base64 packet that the guest hands
        /// to <see cref="DockGuestRegistration.ConnectToSite"/>.
        /// </summary>
        public static string CreateSitePacket(IDockHostSite tab, Func<nint> launchContainerProvider, Action completeRegistration, string diagnosticTag, ILogger logger)
        {
            ComInterop.InProcessProxyStubRegistrar.Register();
            var stub = new DockHostSiteStub(completeRegistration, launchContainerProvider, tab, diagnosticTag, logger);
            return System.Convert.ToBase64String(ComInterop.MarshaledInterface.Produce(stub, ComDockHostSiteIid.Value));
        }
    }
}
