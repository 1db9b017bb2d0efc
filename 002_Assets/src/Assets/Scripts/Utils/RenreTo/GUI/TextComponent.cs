using System;
using UnityEngine;

namespace RenreTo.GUI
{
	/// <summary>
	/// This abstract class is the base for all text components like TextField and TextArea. It can be used also
	/// to create your own text components.
	/// </summary>
	public abstract class TextComponent : Widget
	{
		/// <summary>
		/// Occurs when the text change.
		/// </summary>
		public event TextChangeHandler OnTextChange;

		/// <summary>
		/// Occurs when the return key is pressed inside this text component.
		/// </summary>
		public event ReturnPressedHandler OnReturnPressed;

		/// <summary>
		/// Occurs when this text component gain or lost the focus.
		/// </summary>
		public event FocusHandler OnFocusChanged;

		/// <summary>
		/// The text content.
		/// </summary>
		protected string text;

		/// <summary>
		/// The max text lenght.
		/// </summary>
		protected int maxLength;

		/// <summary>
		/// The last time focused control's name.
		/// </summary>
		protected string lastTimeFocusedControlName;

		/// <summary>
		/// The type of the TouchScreenKeyboard for this text component.
		/// </summary>
		protected TouchScreenKeyboardType keyboardType;

		/// <summary>
		/// Determines whether the text component has auto correction enabled or disabled.
		/// </summary>
		protected bool autocorrection;

		/// <summary>
		/// Represents the TouchScreenKeyboard object if is open, else null.
		/// </summary>
		private TouchScreenKeyboard keyboard;

		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.TextComponent"/> class.
		/// </summary>
		/// <param name='name'>
		/// Unique name for this text component.
		/// </param>
		public TextComponent(string name) : base(name)
		{
			// -1 keeps maxLength below zero, which TextField's maxLength >= 0 checks exclude.
			this.text = string.Empty;
			this.maxLength = -1;
			this.lastTimeFocusedControlName = string.Empty;
			this.keyboardType = TouchScreenKeyboardType.Default;
			this.autocorrection = true;
			// A null keyboard means no touch editing is in progress; IsEditing reports exactly
			// this.
			this.keyboard = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.TextComponent"/> class.
		/// </summary>
		/// <param name='name'>
		/// Unique name for this text component.
		/// </param>
		/// <param name='maxLength'>
		/// The text maximun length.
		/// </param>
		public TextComponent(string name, int maxLength) : base(name)
		{
			this.text = string.Empty;
			this.maxLength = maxLength;
			this.lastTimeFocusedControlName = string.Empty;
			this.keyboardType = TouchScreenKeyboardType.Default;
			this.autocorrection = true;
			this.keyboard = null;
		}

		/// <summary>
		/// Draws the text component. This is the method that will be overrided by the subclases to draw 
		/// the actual text component.
		/// </summary>
		/// <param name="rect">
		/// The wigdet's rect.
		/// </param>
		/// <param name="oldText">
		/// The old text before draw. You can use this parameter to compare if the text has change.
		/// </param>
		protected abstract void DrawTextComponent(Rect rect, string oldText);

		/// <summary>
		/// Gets the text.
		/// </summary>
		/// <returns>
		/// The text.
		/// </returns>
		public string GetText()
		{
			return this.text;
		}

		/// <summary>
		/// Sets the text.
		/// </summary>
		/// <param name='text'>
		/// The new text.
		/// </param>
		public void SetText(string text)
		{
			// The open keyboard also gets the new text, because DrawWidget copies keyboard.text
			// back into text on every pass and would otherwise restore the old value.
			this.text = text;
			if(this.keyboard != null)
				this.keyboard.text = text;
		}

		/// <summary>
		/// Determines whether this widget has event handlers.
		/// </summary>
		/// <returns><c>true</c> if this instance has handlers; otherwise, <c>false</c>.</returns>
		public override bool HasHandlers ()
		{
			// True if any of this component's three events, or any base class event, has a
			// subscriber.
			return (this.OnFocusChanged != null && this.OnFocusChanged.GetInvocationList().Length > 0 || 
					this.OnTextChange != null && this.OnTextChange.GetInvocationList().Length > 0 ||
					this.OnReturnPressed != null && this.OnReturnPressed.GetInvocationList().Length > 0 ||
					base.HasHandlers());
		}

		/// <summary>
		/// Draws the widget.
		/// </summary>
		protected override void DrawWidget ()
		{
			// The control name is derived from the id so the focused control name can be matched
			// to this component. SetNextControlName only applies to the next control drawn, so it
			// must come right before DrawTextComponent.
			string controlName = "Text" + this.GetId();
			UnityEngine.GUI.SetNextControlName(controlName);
			// Captured before drawing so the change event receives the pre-draw text.
			string oldText = this.text;
			this.DrawTextComponent(this.GetRect(), oldText);

			// method DrawTextComponent may change the value
			this.text = keyboard == null ? this.text : keyboard.text;
			// oldText.Equals needs a non-null text, so SetText should not be given null.
			if(!oldText.Equals(this.text))
			{
				this.FireTextChangeHandlers(oldText, this.text);
			}
			// Focus is compared with the name stored on the previous pass. Enter fires once, when
			// focus arrives, and Exit fires once, when it leaves.
			string focusedControlName = UnityEngine.GUI.GetNameOfFocusedControl();
			if(controlName.Equals(focusedControlName))
			{
				// if the Return key is pressed then execute the OnReturnPressedHandlers
				if(UnityEngine.Event.current.type == EventType.KeyDown && UnityEngine.Event.current.keyCode == KeyCode.Return)
				{
					this.FireReturnPressedHandlers();
				}
				if(!focusedControlName.Equals(this.lastTimeFocusedControlName))
					this.FireFocusHandlers(FocusEvent.Enter);
			}
			else if(controlName.Equals(this.lastTimeFocusedControlName))
			{
				// This control had focus on the previous pass and has lost it now.
				this.FireFocusHandlers(FocusEvent.Exit);
			}

			// A finished or dismissed keyboard counts as Return. FireReturnPressedHandlers also
			// releases the keyboard, so this fires only once per editing session.
			if(keyboard != null)
			{
				if(keyboard.done || !keyboard.active)
					FireReturnPressedHandlers();
			}

			// Stored on every pass, even when another control or no control has focus, so the
			// transition checks above see each change only once.
			this.lastTimeFocusedControlName = focusedControlName;
		}

		/// <summary>
		/// Gets the type of the keyboard.
		/// </summary>
		/// <returns>
		/// The keyboard type.
		/// </returns>
		public TouchScreenKeyboardType GetKeyboardType()
		{
			return this.keyboardType;
		}

		/// <summary>
		/// Sets the type of the keyboard.
		/// </summary>
		/// <param name='type'>
		/// The keyboard type.
		/// </param>
		public void SetKeyboardType(TouchScreenKeyboardType type)
		{
			this.keyboardType = type;
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="RenreTo.GUI.TextComponent"/> has autocorrection.
		/// </summary>
		/// <value>
		/// If set to <c>true</c> autocorrection is enabled.
		/// </value>
		public bool GetAutocorrection()
		{
			return this.autocorrection;
		}

		/// <summary>
		/// Sets the autocorrection.
		/// </summary>
		/// <param name='b'>
		/// If set to <c>true</c> autocorrection is enabled.
		/// </param>
		public void SetAutocorrection(bool b)
		{
			this.autocorrection = b;
		}

		/// <summary>
		/// Opens the touch screen keyboard to edit the text if this text component is visible and enabled.
		/// </summary>
		public void StartEditing()
		{
			// Does nothing unless the component is visible and enabled. The trailing false
			// requests a single-line keyboard.
			if(this.visibility == Visibility.Visible && this.enabled)
				this.keyboard = TouchScreenKeyboard.Open(this.text, this.keyboardType, 
				                                         this.autocorrection, false);
		}

		/// <summary>
		/// True from StartEditing until FireReturnPressedHandlers releases the keyboard.
		/// </summary>
		public bool IsEditing()
		{
			return this.keyboard != null;
		}

		public override void SetVisibility (Visibility visibility)
		{
			base.SetVisibility(visibility);
			// Hiding only deactivates the keyboard and keeps the reference. The next DrawWidget
			// pass sees it inactive, fires the return handlers, and those release it.
			if(visibility != Visibility.Visible && this.keyboard != null)
			{
				this.keyboard.active = false;
			}
		}

		/// <summary>
		/// Fires the text change handlers.
		/// </summary>
		/// <param name='oldText'>
		/// Old text.
		/// </param>
		/// <param name='newText'>
		/// New text.
		/// </param>
		protected void FireTextChangeHandlers(string oldText, string newText)
		{
			if(this.OnTextChange != null)
			{
				this.OnTextChange(oldText, newText);
			}
		}

		/// <summary>
		/// Fires the return pressed handlers.
		/// </summary>
		protected void FireReturnPressedHandlers()
		{
			// The keyboard is released before the handlers run. Handlers then see IsEditing as
			// false, and a handler that calls StartEditing gets a keyboard that is not cleared
			// afterwards.
			if(this.keyboard != null)
			{
				this.keyboard.active = false;
				this.keyboard = null;
			}
			if(this.OnReturnPressed != null)
			{
				this.OnReturnPressed();
			}
		}

		/// <summary>
		/// Fires the focus handlers.
		/// </summary>
		/// <param name='focusEvent'>
		/// Focus event.
		/// </param>
		protected void FireFocusHandlers(FocusEvent focusEvent)
		{
			if(this.OnFocusChanged != null)
			{
				this.OnFocusChanged(focusEvent);
			}
		}
	}
}
