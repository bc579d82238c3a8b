/// <summary>
/// Empty marker interface that declares no members for implementers to provide.
/// </summary>
public interface IFSMParameter
{
}
