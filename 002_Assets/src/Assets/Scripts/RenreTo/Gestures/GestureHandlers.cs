/*
 * Delegate types for gesture callbacks, each taking a single event object; MultiDragHandler takes
 * the same DragEvent as DragHandler.
 */
namespace RenreTo.Gestures
{
	public delegate void TouchBeganHandler(TouchBeganEvent e);
	public delegate void TouchEndedHandler(TouchEndedEvent e);
	public delegate void TapHandler(TapEvent e);
	public delegate void DragHandler(DragEvent e);
	public delegate void MultiDragHandler(DragEvent e);
	public delegate void PinchHandler(PinchEvent e);
	public delegate void RotateHandler(RotateEvent e);
	public delegate void PatternHandler(PatternEvent e);
}
