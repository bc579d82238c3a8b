/*
 * Declares an enum with no named members, so its default value is zero.
 */
namespace AR
{
	public enum CompatibilityEnum
	{
	}
}
