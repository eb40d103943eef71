using System;

using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Docking.Shared.Com;

namespace QuareFen.Docking.Shared
{
    /// <summary>
    /// Process-wide state: every Try and Report helper goes through the connection in Current, so
    /// none of them reach the host before ConnectToSite has succeeded.
    /// </summary>
    public static class DockGuestRegistration
    {
        /// <summary>The connection opened for this guest executable; set by <see cref="ConnectToSite"/>.</summary>
        internal static DockHostSiteConnection? Current { get; set; }
        private static ILogger? currentLogger;

        /// <summary>
        /// Asks the host to activate the tab that owns this guest process.
        /// Returns false when there is no host connection or the request fails.
        /// </summary>
        public static bool TryRequestHostTabActivation()
        {
            IDockHostSite? site = Current?.Site;
            if (site is null)
            {
                return false;
            }

            try
            {
                site.RequestActivation();
                return true;
            }
            catch (Exception ex)
            {
                // currentLogger is set only by ConnectToSite, so if Current was assigned some
                // other way, failures here go unlogged.
                if (currentLogger is not null)
                {
                    currentLogger.LogWarn("[TabbedWindows] DockGuestRegistration could not ask the host for its tab.", ex);
                }

                return false;
            }
        }

        /// <summary>
        /// Asks the host to show the given pinned-guest section.
        /// Returns false when there is no host connection or the request fails.
        /// </summary>
        public static bool TryRequestPinnedGuestSection(string? section)
        {
            IDockHostSite? site = Current?.Site;
            if (site is null)
            {
                return false;
            }

            try
            {
                site.RequestPinnedGuestSection(section!);
                return true;
            }
            catch (Exception ex)
            {
                currentLogger?.LogWarn($"[TabbedWindows] DockGuestRegistration could not ask the host for pinned-guest section '{section}'.", ex);
                return false;
            }
        }

        /// <summary>
        /// Connects this guest executable to its host through a reconstituted <c>IComDockHostSite</c>
        /// proxy, returning the connection with its live embedding container. Throws when the packet
        /// cannot be consumed or the host reports no container for this launch.
        /// </summary>
        public static DockHostSiteConnection ConnectToSite(string base64SitePacket, ILogger logger)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(base64SitePacket);
            ArgumentNullException.ThrowIfNull(logger);

            // Registration comes before Consume so the packet's interface can be unmarshaled in
            // this process.
            ComInterop.InProcessProxyStubRegistrar.Register();
            byte[] packet = Convert.FromBase64String(base64SitePacket);
            logger.LogInfo($"[TabbedWindows] DockGuestRegistration connecting through a host site ({packet.Length} bytes).");

            IComDockHostSite comSite = ComInterop.MarshaledInterface.Consume<IComDockHostSite>(ComDockHostSiteIid.Value, packet);
            // The release handle moves into the proxy, so disposing the proxy releases the COM
            // reference.
            var site = new DockHostSiteProxy(Ownership.Transfer(
                comSite, ComInterop.ComReleaseHandle.Create(comSite)));
            try
            {
                // A zero handle means the host has no container, and it is treated as a failed
                // connection.
                nint container = comSite.GetLaunchContainer();
                if (container == nint.Zero)
                {
                    throw new InvalidOperationException("The host reports no embedded container for this launch; the tab is gone or its window never loaded.");
                }

                logger.LogInfo($"[TabbedWindows] DockGuestRegistration connected; launch container 0x{container:X}.");
                // Ownership of the proxy passes to the connection, which is why only the catch
                // below disposes it.
                var connection = new DockHostSiteConnection(Ownership.Transfer<IDockHostSite>(site), container);
                // Current and the logger are published only after the container check passes, so a
                // failed connect leaves the earlier state as it was.
                Current = connection;
                currentLogger = logger;
                return connection;
            }
            catch
            {
                // Any failure, including a zero container, disposes the proxy before rethrowing,
                // so its COM reference is released.
                site.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Hands the guest window, its handle, title, command line and the guest application to the
        /// host site. Throws if the host is gone; the outcome of the report is logged.
        /// </summary>
        public static void Announce(IDockHostSite site, IGuestApplication guestApplication, IDockableWindow window, IHwnd windowHandle, string? title, string? commandLine, ILogger logger)
        {
            ArgumentNullException.ThrowIfNull(site);
            ArgumentNullException.ThrowIfNull(guestApplication);
            ArgumentNullException.ThrowIfNull(window);
            ArgumentNullException.ThrowIfNull(windowHandle);
            ArgumentNullException.ThrowIfNull(logger);

            logger.LogInfo($"[TabbedWindows] DockGuestRegistration reporting the guest to its host, window 0x{windowHandle.Handle:X}.");

            try
            {
                // Times all five calls together; each one is a round trip to the host.
                var sw = System.Diagnostics.Stopwatch.StartNew();
                site.SetDockableWindow(window);
                site.SetWindowHandle(windowHandle);
                // A null title or command line is sent as an empty string, so the host never
                // receives null.
                site.SetTitle(title ?? string.Empty);
                site.SetCommandLine(commandLine ?? string.Empty);
                site.SetGuest(guestApplication);
                logger.LogInfo($"[TabbedWindows] DockGuestRegistration report RPCs returned after {sw.ElapsedMilliseconds}ms.");
            }
            catch (Exception ex)
            {
                // Unlike the Report helpers, Announce logs and rethrows, so the caller sees a
                // failed registration.
                logger.LogWarn($"[TabbedWindows] DockGuestRegistration report RPC THREW: {ex.GetType().Name}: {ex.Message}");
                throw;
            }
        }

        /// <summary>Reports a guest title change; a no-op with no host connection.</summary>
        public static void ReportTitle(string title) => Report(site => site.SetTitle(title ?? string.Empty), "title");

        /// <summary>Reports a guest file-identity (command line) change.</summary>
        public static void ReportCommandLine(string commandLine) => Report(site => site.SetCommandLine(commandLine ?? string.Empty), "command line");

        /// <summary>Reports guest document-load progress.</summary>
        public static void ReportLoadProgress(int value, int total) => Report(site => site.SetLoadProgress(value, total), "load progress");

        /// <summary>Reports the guest document lifecycle phase.</summary>
        public static void ReportLoadPhase(TabLoadPhase phase) => Report(site => site.SetLoadPhase(phase), "load phase");

        /// <summary>Reports that the guest opened a modal dialog, or has closed it again.</summary>
        public static void ReportModal(bool isModal) => Report(site => site.SetGuestModal(isModal), "modal state");

        /// <summary>Reports a change of the guest's cloud-storage state.</summary>
        public static void ReportIsCloudFile(bool isCloudFile) => Report(site => site.SetIsCloudFile(isCloudFile), "cloud file state");

        /// <summary>Reports a change of the guest's unsaved-changes state.</summary>
        public static void ReportIsModified(bool isModified) => Report(site => site.SetIsModified(isModified), "modified state");

        /// <summary>
        /// Without a connection this returns silently, and it only logs host errors, so callers
        /// never see a report fail.
        /// </summary>
        private static void Report(Action<IDockHostSite> report, string what)
        {
            IDockHostSite? site = Current?.Site;
            if (site is null)
            {
                return;
            }

            try
            {
                report(site);
            }
            catch (Exception ex)
            {
                currentLogger?.LogWarn($"[TabbedWindows] DockGuestRegistration could not report its {what} to the host.", ex);
            }
        }
    }
}
