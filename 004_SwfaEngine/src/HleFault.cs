namespace SwfaEngine;

/// <summary>
/// A fault raised by host-side HLE handling.
/// </summary>
public class HleFault : GuestFault
{
    /// <summary>
    /// Always passes false to the base flag, so every HLE fault shares one kind.
    /// </summary>
    public HleFault(string message) : base(message, false)
    {
    }
}
