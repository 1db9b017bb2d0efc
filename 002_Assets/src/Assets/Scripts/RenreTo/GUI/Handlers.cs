/*
 * Declares the handler delegate types for widget events, all returning void: enable and mouse
 * enter/exit handlers get the source Widget, toggle handlers get the Toggle, and tap and page
 * handlers get event objects.
 */
using UnityEngine;
using RenreTo.Gestures;

namespace RenreTo.GUI
{
	// Los manejadores se declaran fuera de las clases: GUIBinder los busca por nombre en RenreTo.GUI
	public delegate void EnabledHandler(Widget source);
	public delegate void MouseEnterHandler(Widget source);
	public delegate void MouseExitHandler(Widget source);

	/// <summary>
	/// Both change handlers take the value before the change first, then the value after it.
	/// </summary>
	public delegate void ScrollChangeHandler(Vector2 oldPosition, Vector2 newPosition);
	public delegate void ValueChangeHandler(float oldValue, float newValue);

	/// <summary>
	/// FocusHandler gets Enter or Exit as its argument.
	/// </summary>
	public enum FocusEvent { Enter, Exit }
	public delegate void TextChangeHandler(string oldText, string newText);
	public delegate void ReturnPressedHandler();
	public delegate void FocusHandler(FocusEvent focusEvent);

	public delegate void ToggledHandler(Toggle source);
	public delegate void TapItemHandler(TapEvent e);

	public delegate void PageAddedHandler(PageAddedEvent e);
	public delegate void PageRemovedHandler(PageRemovedEvent e);
	public delegate void CurrentPageChangedHandler(CurrentPageChangedEvent e);
	public delegate void PageAnimationEndedHandler(PageAnimationEndedEvent e);
}
