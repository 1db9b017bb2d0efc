/*
 * Declares StretchMode, whose only value is Inherited.
 */
namespace Fusion.Gui
{
	public enum StretchMode
	{
		Inherited
	}
}
