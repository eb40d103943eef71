namespace QuareFen.Docking.Shared;

/// <summary>
/// A window handle as a plain nint.
/// </summary>
public sealed record WindowsHwnd(nint Handle) : IHwnd;
