namespace QuareFen.Core.Contracts.Interfaces;

/// <summary>
/// The caller's logger, handed in to DockGuestRegistration and DockHostSiteStub.
/// </summary>
public interface ILogger
{
    void LogInfo(string message);
    void LogWarn(string message);
    void LogWarn(string message, Exception exception);
}
