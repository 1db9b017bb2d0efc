using UnityEngine;
namespace RenreTo.GUI {
	/// <summary>
	/// Class representing the PasswordField widget or simply PasswordField.
	/// Masks the characters entered by the user with a specified mask character.
	/// </summary>
	public class PasswordField : TextComponent {
		protected char passwordMask;
		
		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.PasswordField"/> class
		/// with the specified name and uses the asterisk ("*") as the password mask character .
		/// </summary>
		/// <param name='name'>
		/// The name of the PasswordField.
		/// </param>
		public PasswordField(string name) : this(name, '*') {}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.PasswordField"/> class
		/// with the specified name and masking each character with the specified mask character.
		/// Entered characters are masked with the specified character argument.
		/// </summary>
		/// <param name='name'>
		/// The name of the PasswordField.
		/// </param>
		/// <param name='mask'>
		/// The password mask character that is used with each character entered by the user.
		/// </param>
		public PasswordField(string name, char mask) : base(name) {
			passwordMask = mask;
		}
		#endregion // Constructor
		
		#region Methods
		/// <summary>
		/// Gets the preferred size of this PasswordField.
		/// </summary>
		/// <returns>
		/// The preferred size.
		/// </returns>
		public override Vector2 GetPreferredSize() {
			if (style == null) {
				return GetSize();
			}
			Vector2 size = GetSize();
			// A size fixed in both dimensions is returned unchanged. Otherwise the missing
			// dimension is measured from the text.
			if (size.x > 0 && size.y > 0) {
				return size;
			}
			float temp = 0;
			if (size.x > 0) {
				// fixedWidth is overridden only to measure the wrapped height, then restored so
				// the style is left as it was.
				temp = style.fixedWidth;
				style.fixedWidth = size.x;
				// Measured from the stored text, not from the mask characters drawn in its place.
				Vector2 preferredSize1 = new Vector2(size.x, style.CalcHeight(new GUIContent(text), size.x));
				style.fixedWidth = temp;
				return preferredSize1;
			}
			if (size.y > 0) {
				temp = style.fixedHeight;
				style.fixedHeight = size.y;
				float minWidth, maxWidth;
				// Only the maximum width is used.
				style.CalcMinMaxWidth(new GUIContent(text), out minWidth, out maxWidth);
				Vector2 preferredSize2 = new Vector2(maxWidth, size.y);
				style.fixedHeight = temp;
				return preferredSize2;
			}
			return style.CalcSize(new GUIContent(text));
		}
		#endregion // Methods
		
		protected override void DrawTextComponent(Rect rect, string oldText) {
			if (style != null) {
				// The returned string replaces the stored text every frame, which is how typed
				// input is kept.
				text = UnityEngine.GUI.PasswordField(GetRect(), text, passwordMask, style);
			}
			else {
				text = UnityEngine.GUI.PasswordField(GetRect(), text, passwordMask);
			}
		}
	}
}
