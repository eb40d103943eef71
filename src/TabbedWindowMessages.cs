/*
 * Defines the load phases a tab reports, with Loading, value 0, as the fallback for unknown
 * numbers, plus string names for three tab messages.
 */
namespace QuareFen.Docking.Shared;

public enum TabLoadPhase
{
    Loading,
    Downloading,
    Creating,
}

public static class TabbedWindowMessages
{
    public const string GuestPresentationChanged = "QuareFen.Docking.Shared.GuestPresentationChanged";
    public const string GuestFocusRequested = "QuareFen.Docking.Shared.GuestFocusRequested";
    public const string TabContentFirstFrame = "QuareFen.Docking.Shared.TabContentFirstFrame";
}
