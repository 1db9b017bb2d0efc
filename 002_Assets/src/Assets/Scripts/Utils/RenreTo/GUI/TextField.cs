using System;
using UnityEngine;
using RenreTo.Gestures;

namespace RenreTo.GUI
{
	/// <summary>
	/// This class is a simple text input.
	/// </summary>
	public class TextField : TextComponent
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.TextField"/> class.
		/// </summary>
		/// <param name='name'>
		/// Unique name for the text field.
		/// </param>
		public TextField(string name) : base(name)
		{
			// Touching the field opens the touch screen keyboard through OnFocus.
			this.OnTouchBegan += this.OnFocus;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.TextField"/> class.
		/// </summary>
		/// <param name='name'>
		/// Unique name for the text field.
		/// </param>
		/// <param name='maxLength'>
		/// The maximum lenght of the text.
		/// </param>
		public TextField(string name, int maxLength) : base(name, maxLength)
		{
			this.OnTouchBegan += this.OnFocus;
		}

		/// <summary>
		/// Gets the preferred size of this text filed based on its text, style and constraints.
		/// </summary>
		/// <returns>
		/// Preferred size.
		/// </returns>
		public override Vector2 GetPreferredSize ()
		{
			// Without a style nothing can be measured, so only the set size is returned.
			if (this.style == null)
				return this.GetSize();

			Vector2 constrainedSize = this.GetSize();
			// A positive size component is a fixed constraint; a zero or negative one is measured
			// from the text.
			if (constrainedSize.x > 0 && constrainedSize.y > 0)
			{
				return constrainedSize;
			}
			else if(constrainedSize.x > 0)
			{
				float fixedWidth = this.style.fixedWidth;
				// The width is forced for CalcHeight so the text wraps at the constrained width.
				// The previous value is restored so the style is left as it was.
				this.style.fixedWidth = constrainedSize.x;
				Vector2 size = new Vector2(constrainedSize.x, style.CalcHeight(new GUIContent(text), constrainedSize.x));	
				this.style.fixedWidth = fixedWidth;
				return size;
			}
			else if(constrainedSize.y > 0)
			{
				float fixedHeight = this.style.fixedHeight;
				// The height is forced while measuring, and the widest unwrapped width is used.
				this.style.fixedHeight = constrainedSize.y;
				float minWidth, maxWidth;
				this.style.CalcMinMaxWidth(new GUIContent(this.text), out minWidth, out maxWidth);
				Vector2 size = new Vector2(maxWidth, constrainedSize.y);
				this.style.fixedHeight = fixedHeight;
				return size;
			}
			else
			{
				return this.style.CalcSize(new GUIContent(text));
			}
		}

		/// <summary>
		/// Draws the text component.
		/// </summary>
		/// <param name='rect'>
		/// The component's rect.
		/// </param>
		/// <param name='oldText'>
		/// The old text from the last draw request.
		/// </param>
		protected override void DrawTextComponent(Rect rect, string oldText)
		{
			// The text is drawn as a Label, not an editable field; editing goes through the touch
			// screen keyboard. With no style, the skin's textField style is used.
			if(this.style != null)
			{
				if(this.maxLength >= 0)
				{
					UnityEngine.GUI.Label(rect, text, this.style);
				}
				UnityEngine.GUI.Label(rect, text, this.style);
			}
			else
			{
				if(this.maxLength >= 0)
				{
					UnityEngine.GUI.Label(rect, text, UnityEngine.GUI.skin.textField);
				}
				UnityEngine.GUI.Label(rect, text, UnityEngine.GUI.skin.textField);
			}
			string focusedControlName = UnityEngine.GUI.GetNameOfFocusedControl();
			if(GetName().Equals(focusedControlName))
			{
				// if the Return key is pressed then execute the OnReturnPressedHandlers
				if(UnityEngine.Event.current.type == EventType.KeyDown && UnityEngine.Event.current.keyCode == KeyCode.Return)
				{
					this.FireReturnPressedHandlers();
				}
			}
		}

		/// <summary>
		/// Focus this text field when a touch inside it began.
		/// </summary>
		/// <param name='e'>
		/// TouchBeganEvent.
		/// </param>
		private void OnFocus(TouchBeganEvent e)
		{
			// Editing starts only when this field is the GUIManager's active widget and is visible
			// and enabled.
			if(this.Equals(GUIManager.SharedInstance.ActiveWidget) && this.visibility == Visibility.Visible && enabled)
				this.StartEditing();
		}
	}
}
