/*
 * App colour themes; Light is zero and therefore the default.
 */
namespace SelveVia.Enums
{
	public enum AppTheme
	{
		Light = 0,
		Dark = 1
	}
}
