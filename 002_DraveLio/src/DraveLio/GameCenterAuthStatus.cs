/*
 * Game center authentication states reported to observers, with Signed as value 0.
 */
namespace DraveLio
{
	public enum GameCenterAuthStatus
	{
		Signed,
		Changed,
		Logout
	}
}
