using RenreTo.Gestures;
using UnityEngine;
namespace RenreTo.GUI {
	/// <summary>
	/// Class representing the TextArea widget or simply TextArea.
	/// </summary>
	public class TextArea : TextComponent {
		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.TextArea"/> class with the
		/// specified name.
		/// </summary>
		/// <param name='name'>
		/// The name of the TextArea.
		/// </param>
		public TextArea(string name) : base(name) {
			// Touching the area is what starts editing, so both constructors must subscribe.
			OnTouchBegan += OnFocus;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.TextArea"/> class with
		/// the specified name and sets the maximum length of the text.
		/// </summary>
		/// <param name='name'>
		/// The name of the TextArea.
		/// </param>
		/// <param name='maxLength'>
		/// Max length of the text.
		/// </param>
		public TextArea(string name, int maxLength) : base(name, maxLength) {
			OnTouchBegan += OnFocus;
		}
		#endregion // Constructor
		
		#region Methods
		/// <summary>
		/// Gets the preferred size of this TextArea.
		/// </summary>
		/// <returns>
		/// The preferred size.
		/// </returns>
		public override Vector2 GetPreferredSize() {
			if (style == null) {
				return GetSize();
			}
			Vector2 size = GetSize();
			if (size.x > 0 && size.y > 0) {
				return size;
			}
			float temp = 0;
			// fixedWidth is overridden only for CalcHeight, then restored so the style is left as
			// it was.
			if (size.x > 0) {
				temp = style.fixedWidth;
				style.fixedWidth = size.x;
				Vector2 preferredSize1 = new Vector2(size.x, style.CalcHeight(new GUIContent(text), size.x));
				style.fixedWidth = temp;
				return preferredSize1;
			}
			if (size.y > 0) {
				temp = style.fixedHeight;
				style.fixedHeight = size.y;
				float minWidth, maxWidth;
				style.CalcMinMaxWidth(new GUIContent(text), out minWidth, out maxWidth);
				Vector2 preferredSize2 = new Vector2(maxWidth, size.y);
				style.fixedHeight = temp;
				return preferredSize2;
			}
			return style.CalcSize(new GUIContent(text));
		}
		#endregion // Methods
		
		#region Private Methods
		private void OnFocus(TouchBeganEvent e) {
			// Editing starts only when this widget is GUIManager's active widget and is both
			// visible and enabled.
			if (Equals(GUIManager.SharedInstance.ActiveWidget) && visibility == Visibility.Visible && enabled) {
				StartEditing();
			}
		}
		#endregion // Private Methods
		
		/// <summary>
		/// The text is only displayed here, as a label; editing is entered through OnFocus.
		/// </summary>
		protected override void DrawTextComponent(Rect rect, string oldText) {
			if (style != null) {
				if (maxLength >= 0) {
					UnityEngine.GUI.Label(rect, text, style);
				}
				UnityEngine.GUI.Label(rect, text, style);
			}
			else { //use default style
				if (maxLength >= 0) {
					UnityEngine.GUI.Label(rect, text, UnityEngine.GUI.skin.textArea);
				}
				UnityEngine.GUI.Label(rect, text, UnityEngine.GUI.skin.textArea);
			}
		}
	}
}
