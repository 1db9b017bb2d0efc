using UnityEngine;
namespace RenreTo.GUI {
	/// <summary>
	/// Class representing the Slider widget or simply Slider.
	/// </summary>
	public class Slider : Widget {
		/// <summary>
		/// Specifies the direction of the slider.
		/// </summary>
		public enum Direction {
			/// <summary>
			/// Specifies that the slider will be drawn horizontally.
			/// </summary>
			Horizontal,
			/// <summary>
			/// Specifies that the slider will be drawn vertically.
			/// </summary>
			Vertical
		}
		protected GUIStyle thumbStyle;
		protected Direction direction;
		protected float currentValue;
		protected float leftValue;
		protected float rightValue;
		
		private ValueChangeHandler ValueChangeHandlerInvoker = null;
		
		#region Constructor
		/// <summary>
		/// Equivalent to <see cref="RenreTo.GUI.Slider(name, Direction.Horizontal, 0, 0, 100)"/>.
		/// </summary>
		public Slider(string name) : this(name, Direction.Horizontal, 0, 0, 100) {}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.Slider"/> class
		/// with the specified name, direction, current value, left value and right value.
		/// </summary>
		/// <param name='name'>
		/// The name of the Slider.
		/// </param>
		/// <param name='direction'>
		/// The direction of the slider, horizontal or vertical.
		/// </param>
		/// <param name='currentValue'>
		/// The current value of the slider.
		/// </param>
		/// <param name='leftValue'>
		/// The value of the left side of the slider.
		/// </param>
		/// <param name='rightValue'>
		/// The value of the right side of the slider.
		/// </param>
		public Slider(string name, Direction direction, float currentValue, float leftValue, float rightValue) : base(name) {
			thumbStyle			= null;
			this.direction		= direction;
			this.currentValue	= currentValue;
			this.leftValue		= leftValue;
			this.rightValue		= rightValue;
		}

		#region Events
		/// <summary>
		/// Occurs when the value changes.
		/// </summary>
		public event ValueChangeHandler OnValueChange {
			add {
				ValueChangeHandlerInvoker += value;
			}
			remove {
				ValueChangeHandlerInvoker -= value;
			}
		}
		#endregion // Events
		
		#endregion // Constructor
		
		#region Methods
		/// <summary>
		/// Gets the style of the Slider's thumb.
		/// </summary>
		/// <returns>
		/// The thumb style.
		/// </returns>
		public GUIStyle GetThumbStyle() {
			return thumbStyle;
		}
		
		/// <summary>
		/// Sets the style of the Slider's thumb.
		/// </summary>
		/// <param name='thumbStyle'>
		/// The thumb style.
		/// </param>
		public void SetThumbStyle(GUIStyle thumbStyle) {
			this.thumbStyle = thumbStyle;
		}
		
		/// <summary>
		/// Gets the direction of the Slider.
		/// </summary>
		/// <returns>
		/// The direction.
		/// </returns>
		public Direction GetDirection() {
			return direction;
		}
		
		/// <summary>
		/// Sets the direction of the Slider.
		/// </summary>
		/// <param name='direction'>
		/// The direction.
		/// </param>
		public void SetDirection(Direction direction) {
			this.direction = direction;
		}
		
		/// <summary>
		/// Gets the current value of the Slider.
		/// </summary>
		/// <returns>
		/// The current value.
		/// </returns>
		public float GetCurrentValue() {
			return currentValue;
		}
		
		/// <summary>
		/// Sets the current value of the Slider.
		/// </summary>
		/// <param name='currentValue'>
		/// The current value.
		/// </param>
		public void SetCurrentValue(float currentValue) {
			// The value is stored without limiting it to leftValue..rightValue. Handlers fire only
			// when the value actually changes.
			float oldValue = this.currentValue;
			this.currentValue = currentValue;
			if(oldValue != currentValue) {
				FireValueChangeHandlers(oldValue, currentValue);
			}
		}
		
		/// <summary>
		/// Gets the left value of the slider.
		/// </summary>
		/// <returns>
		/// The left value.
		/// </returns>
		public float GetLeftValue() {
			return leftValue;
		}
		
		/// <summary>
		/// Sets the left value of the slider.
		/// </summary>
		/// <param name='leftValue'>
		/// The left value.
		/// </param>
		public void SetLeftValue(float leftValue) {
			// Changing either end does not adjust currentValue or fire the change event.
			this.leftValue = leftValue;
		}
		
		/// <summary>
		/// Gets the right value of the slider.
		/// </summary>
		/// <returns>
		/// The right value.
		/// </returns>
		public float GetRightValue() {
			return rightValue;
		}
		
		/// <summary>
		/// Sets the right value.
		/// </summary>
		/// <param name='rightValue'>
		/// The right value.
		/// </param>
		public void SetRightValue(float rightValue) {
			this.rightValue = rightValue;
		}
		
		/// <summary>
		/// Gets the preferred size of the Slider, depending on it's thumb texture and background texture.
		/// </summary>
		/// <returns>
		/// The preferred size.
		/// </returns>
		public override Vector2 GetPreferredSize() {
			// Null styles count as GUIStyle.none, which contributes no background.
			GUIStyle style1 = style == null ? GUIStyle.none : style;
			GUIStyle style2 = thumbStyle == null ? GUIStyle.none : thumbStyle;
			Vector2 size1 = Vector2.zero;
			Vector2 size2 = Vector2.zero;
			// Takes the largest width and height over the normal, active and hover backgrounds of
			// both the track and the thumb. Example: a 200x10 track and a 20x30 thumb give 200x30.
			if (style1.normal.background != null && style1.normal.background.width > size1.x) { size1.x = style1.normal.background.width; }
			if (style1.active.background != null && style1.active.background.width > size1.x) { size1.x = style1.active.background.width; }
			if (style1.hover.background != null && style1.hover.background.width > size1.x) { size1.x = style1.hover.background.width; }
			if (style1.normal.background != null && style1.normal.background.height > size1.y) { size1.y = style1.normal.background.height; }
			if (style1.active.background != null && style1.active.background.height > size1.y) { size1.y = style1.active.background.height; }
			if (style1.hover.background != null && style1.hover.background.height > size1.y) { size1.y = style1.hover.background.height; }
			if (style2.normal.background != null && style2.normal.background.width > size2.x) { size2.x = style2.normal.background.width; }
			if (style2.active.background != null && style2.active.background.width > size2.x) { size2.x = style2.active.background.width; }
			if (style2.hover.background != null && style2.hover.background.width > size2.x) { size2.x = style2.hover.background.width; }
			if (style2.normal.background != null && style2.normal.background.height > size2.y) { size2.y = style2.normal.background.height; }
			if (style2.active.background != null && style2.active.background.height > size2.y) { size2.y = style2.active.background.height; }
			if (style2.hover.background != null && style2.hover.background.height > size2.y) { size2.y = style2.hover.background.height; }
			return new Vector2(Mathf.Max(size1.x, size2.x), Mathf.Max(size1.y, size2.y));
		}
		
		/// <summary>
		/// Returns true if this widget instance has any touch handlers assigned to it.
		/// If not, it returns false.
		/// </summary>
		/// <returns>
		/// <c>true</c>, if handlers was fired, <c>false</c> otherwise.
		/// </returns>
		public override bool HasHandlers () {
			// Counts value-change listeners as handlers, along with those of the base widget.
			return (ValueChangeHandlerInvoker != null && ValueChangeHandlerInvoker.GetInvocationList().Length > 0) || base.HasHandlers();
		}
		#endregion // Methods
		
		protected override void DrawWidget() {
			// The drawn slider returns the value every frame and that value replaces currentValue.
			// Handlers get the old and new values only when they differ.
			float temp = currentValue;
			if (direction == Direction.Horizontal) {
				currentValue = DrawHorizontalSlider();
			}
			else {
				currentValue = DrawVerticalSlider();
			}
			if (temp != currentValue) {
				FireValueChangeHandlers(temp, currentValue);
			}
		}
		
		protected virtual float DrawHorizontalSlider() {
			// Custom styles are used only when both the track and thumb styles are set; otherwise
			// both come from the current skin.
			if (style != null && thumbStyle != null) {
				return UnityEngine.GUI.HorizontalSlider(GetRect(), currentValue, leftValue, rightValue, style, thumbStyle);
			}
			return UnityEngine.GUI.HorizontalSlider(GetRect(), currentValue, leftValue, rightValue);
		}
		
		protected virtual float DrawVerticalSlider() {
			if (style != null && thumbStyle != null) {
				return UnityEngine.GUI.VerticalSlider(GetRect(), currentValue, leftValue, rightValue, style, thumbStyle);
			}
			return UnityEngine.GUI.VerticalSlider(GetRect(), currentValue, leftValue, rightValue);
		}
		
		private void FireValueChangeHandlers(float oldValue, float newValue) {
			if (ValueChangeHandlerInvoker != null)
			{
				ValueChangeHandlerInvoker(oldValue, newValue);
			}
		}
	}
}
