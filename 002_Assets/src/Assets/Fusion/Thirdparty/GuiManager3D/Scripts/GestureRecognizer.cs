/*
 * Recognizers that Widget3D.OnTouch feeds every touch, with a settable Lock.
 */
namespace Fusion.Gui
{
	public interface GestureRecognizer
	{
		bool Lock																					{ get; set; }

		void Recognize(TouchInfo touch);
	}
}
