using System;

/// <summary>
/// <see cref="VPaintObject"/> is not dynamic while the method called required the VPaint Object to be dynamic.
/// </summary>
public class VPaintObjectNotDynamicException : Exception
{
    /// <summary>
    /// The message is fixed and tells the caller to set VPaintObject.isDynamic to true before
    /// retrying.
    /// </summary>
    public override string Message
    {
        get
        {
            return "Method called requires VPaint Object to be dynamic. Set VPaintObject.isDynamic to true before calling this method.";
        }
    }
}
