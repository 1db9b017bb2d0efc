using System.Reflection;
using RenreTo.Gestures;
using UnityEngine;
namespace RenreTo.GUI {
	/// <summary>
	/// Class representing the ScrollView widget or simply ScrollView.
	/// This kind of container shows only a portion of its children widgets at a time depending on 
	/// how many the user scrolled.
	/// </summary>
	public class ScrollView : Container {
		protected Vector2 scrollPosition;
		protected Rect viewRect;
		protected GUIStyle horizontalScrollStyle;
		protected GUIStyle verticalScrollStyle;
		protected GUISkin skin;
		protected MethodInfo m;
		protected bool alwaysShowHorizontal;
		protected bool alwaysShowVertical;
		protected bool adjustViewRectAutomatically;
		
		private ScrollChangeHandler ScrollChangeHandlerInvoker = null;
		
		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.ScrollView"/> class
		/// with the specified name.
		/// </summary>
		/// <param name='name'>
		/// The name of the ScrollView.
		/// </param>
		public ScrollView(string name) : this(name, false, false) {
			m = typeof(UnityEngine.GUI).GetMethod("BeginScrollView", BindingFlags.Static | BindingFlags.NonPublic);
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.ScrollView"/> class
		/// with the specified name and specifies whether the ScrollView shows always the horizontal
		/// and vertical scrollbars.
		/// </summary>
		/// <param name='name'>
		/// The name of the ScrollView.
		/// </param>
		/// <param name='alwayShowHorizontal'>
		/// Specifies whether the horizontal scrollbar will be drawn even if it is not needed.
		/// </param>
		/// <param name='alwayShowVertical'>
		/// Specifies whether the vertical scrollbar will be drawn even if it is not needed.
		/// </param>
		public ScrollView(string name, bool alwayShowHorizontal, bool alwayShowVertical)
			: this(name, new Rect(0, 0, 0, 0), alwayShowHorizontal, alwayShowVertical) {
			m = typeof(UnityEngine.GUI).GetMethod("BeginScrollView", BindingFlags.Static | BindingFlags.NonPublic);
			// Set after the chained constructor, which resets it to false. Only the two name-based
			// constructors turn it on; the Rect constructors keep the given view rect until
			// SetViewRect is called.
			adjustViewRectAutomatically = true;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.ScrollView"/> class with
		/// the specified name and the visible area inside this ScrollView.
		/// </summary>
		/// <param name='name'>
		/// The name of the ScrollView.
		/// </param>
		/// <param name='viewRect'>
		/// The visible area inside the ScrollView.
		/// </param>
		public ScrollView(string name, Rect viewRect) : this(name, viewRect, false, false) {
			
			m = typeof(UnityEngine.GUI).GetMethod("BeginScrollView", BindingFlags.Static | BindingFlags.NonPublic);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.ScrollView"/> class with
		/// the specified name, the visible area inside this ScrollView,
		/// and specifies whether the ScrollView shows always the horizontal and vertical scrollbars.
		/// </summary>
		/// <param name='name'>
		/// The name of the ScrollView.
		/// </param> 
		/// <param name='viewRect'>
		/// The visible area inside the ScrollView.
		/// </param>
		/// <param name='alwayShowHorizontal'>
		/// Specifies whether the horizontal scrollbar will be drawn even if it is not needed.
		/// </param>
		/// <param name='alwayShowVertical'>
		/// Specifies whether the vertical scrollbar will be drawn even if it is not needed.
		/// </param>
		public ScrollView(string name, Rect viewRect, bool alwayShowHorizontal, bool alwayShowVertical) : base(name) {
			scrollPosition				= Vector2.zero;
			this.viewRect				= viewRect;
			alwaysShowHorizontal		= alwayShowHorizontal;
			alwaysShowVertical			= alwayShowVertical;
			horizontalScrollStyle		= null;
			verticalScrollStyle			= null;
			adjustViewRectAutomatically	= false;
			m = typeof(UnityEngine.GUI).GetMethod("BeginScrollView", BindingFlags.Static | BindingFlags.NonPublic);
		}
		
		#region Events
		/// <summary>
		/// Occurs when the scroll position changes.
		/// </summary>
		public event ScrollChangeHandler OnScrollChanged {
			add {
				ScrollChangeHandlerInvoker += value;
			}
			remove {
				ScrollChangeHandlerInvoker -= value;
			}
		}
		#endregion // Events

		#endregion // Constructor
		
		#region Methods
		/// <summary>
		/// Adds the specified widget to the ScrollView.
		/// </summary>
		/// <param name='widget'>
		/// The widget to be added to this ScrollView.
		/// </param>
		public override void Add (Widget widget) {
			base.Add (widget);
			if (adjustViewRectAutomatically) {
				// Recomputed on every add, insert, remove and invalidate, so the scrollable area
				// follows the children.
				viewRect = RecalculateViewRect();
			}
		}
		
		/// <summary>
		/// Inserts a widget at the specified child widget index.
		/// </summary>
		/// <param name='index'>
		/// The index of the child widget.
		/// </param>
		/// <param name='widget'>
		/// The widget to be added as a child of this ScrollView.
		/// </param>
		public override void Insert(int index, Widget widget) {
			base.Insert(index, widget);
			if (adjustViewRectAutomatically) {
				viewRect = RecalculateViewRect();
			}
		}
		
		/// <summary>
		/// Removes the specified child widget from this ScrollView.
		/// </summary>
		/// <param name='widget'>
		/// The widget to be removed.
		/// </param>
		public override bool Remove(Widget widget) {
			bool returnValue = base.Remove(widget);
			if (adjustViewRectAutomatically) {
				viewRect = RecalculateViewRect();
			}
			return returnValue;
		}
		
		/// <summary>
		/// Removes the widget with the specified name from the children widget list.
		/// </summary>
		/// <param name='name'>
		/// The name of the widget to be removed.
		/// </param>
		public override bool Remove(string name) {
			bool returnValue = base.Remove(name);
			if (adjustViewRectAutomatically) {
				viewRect = RecalculateViewRect();
			}
			return returnValue;
		}
		
		/// <summary>
		/// Returns the scroll position of the ScrollView.
		/// </summary>
		/// <returns>
		/// The scroll position.
		/// </returns>
		public Vector2 GetScrollPosition() {
			return scrollPosition;
		}
		
		/// <summary>
		/// Sets the scroll position of the ScrollView.
		/// </summary>
		/// <param name='position'>
		/// The scroll position.
		/// </param>
		public void SetScrollPosition(Vector2 position) {
			scrollPosition = position;
		}

		/// <summary>
		/// Gets the visible area inside this ScrollView.
		/// </summary>
		/// <returns>
		/// The view rect.
		/// </returns>
		public Rect GetViewRect() {
			return viewRect;
		}
		
		/// <summary>
		/// Sets the visible area inside this ScrollView.
		/// </summary>
		/// <param name='viewRect'>
		/// The view rect.
		/// </param>
		public void SetViewRect(Rect viewRect) {
			this.viewRect = viewRect;
		}
		
		/// <summary>
		/// Determines whether this ScrollView always shows the horizontal scrollbar.
		/// </summary>
		/// <returns>
		/// <c>true</c> if alway show horizontal; otherwise, <c>false</c>.
		/// </returns>
		public bool IsAlwaysShowHorizontal() {
			return alwaysShowHorizontal;
		}
		
		/// <summary>
		/// Sets whether the horizontal scrollbar shows always.
		/// </summary>
		/// <param name='alwaysShowHorizontal'>
		/// Specifies whether the horizontal scrollbar will be drawn even if it is not needed.
		/// </param>
		public void SetAlwaysShowHorizontal(bool alwaysShowHorizontal) {
			this.alwaysShowHorizontal = alwaysShowHorizontal;
		}
		
		/// <summary>
		/// Determines whether this ScrollView always shows the vertical scrollbar.
		/// </summary>
		/// <returns>
		/// <c>true</c> if alway show vertical; otherwise, <c>false</c>.
		/// </returns>
		public bool IsAlwaysShowVertical() {
			return alwaysShowVertical;
		}
		
		/// <summary>
		/// Sets whether the vertical scrollbar shows always.
		/// </summary>
		/// <param name='alwaysShowVertical'>
		/// Specifies whether the vertical scrollbar will be drawn even if it is not needed.
		/// </param>
		public void SetAlwaysShowVertical(bool alwaysShowVertical) {
			this.alwaysShowVertical = alwaysShowVertical;
		}
		
		/// <summary>
		/// Gets the style of the horizontal scrollbar.
		/// </summary>
		/// <returns>
		/// The horizontal scroll style.
		/// </returns>
		public GUIStyle GetHorizontalScrollStyle() {
			return horizontalScrollStyle;
		}
		
		/// <summary>
		/// Sets the style of the horizontal scrollbar.
		/// </summary>
		/// <param name='horizontalScrollStyle'>
		/// The horizontal scroll style.
		/// </param>
		public void SetHorizontalScrollStyle(GUIStyle horizontalScrollStyle) {
			this.horizontalScrollStyle = horizontalScrollStyle;
		}
		
		/// <summary>
		/// Gets the style of the vertical scrollbar.
		/// </summary>
		/// <returns>
		/// The vertical scroll style.
		/// </returns>
		public GUIStyle GetVerticalScrollStyle() {
			return verticalScrollStyle;
		}
		
		/// <summary>
		/// Sets the style of the vertical scrollbar.
		/// </summary>
		/// <param name='verticalScrollStyle'>
		/// Vertical scroll style.
		/// </param>
		public void SetVerticalScrollStyle(GUIStyle verticalScrollStyle) {
			this.verticalScrollStyle = verticalScrollStyle;
		}
		
		/// <summary>
		/// Sets the skin of the ScrollView.
		/// </summary>
		/// <param name='skin'>
		/// The skin.
		/// </param>
		public void SetSkin(GUISkin skin) {
			this.skin = skin;
		}
		
		/// <summary>
		/// Sets the skin using the skin path specified. Uses the Resources.Load method.
		/// </summary>
		/// <param name='skinPath'>
		/// The skin path.
		/// </param>
		public void SetSkin(string skinPath) {
			skin = Resources.Load(skinPath, typeof(GUISkin)) as GUISkin;
		}
		
		/// <summary>
		/// Gets the skin.
		/// </summary>
		/// <returns>
		/// The skin.
		/// </returns>
		public GUISkin GetSkin() {
			return skin;
		}

		/// <summary>
		/// Gets the widget at the specified position.
		/// </summary>
		/// <returns>
		/// The widget at the specified position if one is found; otherwise, <c>null</c>.
		/// </returns>
		/// <param name='position'>
		/// The position.
		/// </param>
		public override Widget GetWidgetAtPosition(Vector2 position) {
			if (visibility != Visibility.Visible) {
				return null;
			}
			if (Contains(position)) {
				// Shifts the point by the scroll offset into the children's coordinate space
				// before testing them.
				Vector2 internalPosition = position + scrollPosition;
				// Walks the children from last to first in childrenNames, so the later child wins
				// where children overlap. A point inside the view that hits no child returns the
				// ScrollView itself.
				for (int index = childrenNames.Count - 1; index >= 0; index--) {
					Widget widget = children[childrenNames[index]];
					Widget widgetAtPos = widget.GetWidgetAtPosition(internalPosition);
					if (widgetAtPos != null) {
						return widgetAtPos;
					}
				}
				return this;
			}
			return null;
		}
		
		/// <summary>
		/// Invalidate the widget.
		/// </summary>
		public override void InternalInvalidate() {
			base.InternalInvalidate();
			if (adjustViewRectAutomatically) {
				viewRect = RecalculateViewRect();
			}
		}
		
		/// <summary>
		/// Gets the preferred size of the ScrollView.
		/// </summary>
		/// <returns>
		/// The preferred size.
		/// </returns>
		public override Vector2 GetPreferredSize() {
			Vector2 preferredSize = base.GetPreferredSize();
			preferredSize.x += 16;
			return preferredSize;
		}
	
		/// <summary>
		/// Returns true if this widget instance has any touch handlers assigned to it.
		/// If not, it returns false.
		/// </summary>
		/// <returns>
		/// <c>true</c>, if handlers was fired, <c>false</c> otherwise.
		/// </returns>
		public override bool HasHandlers () {
			// Counts scroll-change listeners as handlers, along with those of the base widget.
			return (ScrollChangeHandlerInvoker != null && ScrollChangeHandlerInvoker.GetInvocationList().Length > 0) || base.HasHandlers();
		}
		#endregion // Methods
		
		protected override void DrawWidget() {
			// The skin stays assigned to UnityEngine.GUI.skin after this widget draws, so it
			// carries over to whatever is drawn next in the same pass.
			UnityEngine.GUI.skin = skin;
			
			Vector2 oldScrollValue = scrollPosition;
			// Nothing is drawn, children included, unless the view rect has positive width and
			// height. With automatic sizing and no children the rect is (0, 0, 0, 0), so an empty
			// ScrollView draws nothing.
			if (viewRect.width > 0 && viewRect.height > 0) {
				Rect rect = GetRect();
				// The new position is reported before the children are drawn.
				scrollPosition = UnityEngine.GUI.BeginScrollView(rect, scrollPosition, viewRect);
				if (oldScrollValue != scrollPosition) {
					FireScrollChangeHandlers(oldScrollValue, scrollPosition);
				}
				
				// Children must be drawn between BeginScrollView and EndScrollView so they are
				// clipped and offset by the scroll position.
				DrawChildren();
				
				UnityEngine.GUI.EndScrollView();
				
				if (verticalScrollStyle != null && verticalScrollStyle.normal.background != null) {
					// Bar width is the larger of the background texture width and the style's
					// fixed width.
					float w = Mathf.Max(verticalScrollStyle.normal.background.width, verticalScrollStyle.fixedWidth);
					// Drawn over the right edge inside the widget's rect and shortened by the bar
					// width at the bottom. The thumb spans rect.height out of a range of
					// 0..viewRect.height.
					Rect _scrollRect = new Rect(rect.x + rect.width - w, rect.y, w, rect.height - w);
					// Each bar keeps its own before-value, so one frame can fire up to three
					// change events.
					Vector2 beforeScroll = scrollPosition;
					scrollPosition.y = UnityEngine.GUI.VerticalScrollbar(_scrollRect, scrollPosition.y, rect.height, 0, viewRect.height, verticalScrollStyle);
					if (beforeScroll != scrollPosition) {
						FireScrollChangeHandlers(beforeScroll, scrollPosition);
					}
				}
				
				if (horizontalScrollStyle != null && horizontalScrollStyle.normal.background != null) {
					float h = Mathf.Max(horizontalScrollStyle.normal.background.height, horizontalScrollStyle.fixedHeight);
					// Placed just below the widget's rect, outside it.
					Rect _scrollRect = new Rect(rect.x, rect.y + rect.height, rect.width, h);
					Vector2 beforeScroll = scrollPosition;
					scrollPosition.x = UnityEngine.GUI.HorizontalScrollbar(_scrollRect, scrollPosition.x, rect.width, 0, viewRect.width, horizontalScrollStyle);
					if (beforeScroll != scrollPosition) {
						FireScrollChangeHandlers(beforeScroll, scrollPosition);
					}
				}
			}
		}
		
		/// <summary>
		/// Bounding box of all child rects, always stretched to include the origin. Example:
		/// children spanning x 20..120 and y -10..50 give (0, -10, 120, 60).
		/// </summary>
		protected virtual Rect RecalculateViewRect() {
			float minX = Mathf.Infinity;
			float maxX = Mathf.NegativeInfinity;
			float minY = Mathf.Infinity;
			float maxY = Mathf.NegativeInfinity;
			foreach (Widget widget in children.Values) {
				Rect rect = widget.GetRect();
				if (rect.x < minX) {
					minX = rect.x;
				}
				if ((rect.x + rect.width) > maxX) {
					maxX = rect.x + rect.width;
				}
				if (rect.y < minY) {
					minY = rect.y;
				}
				if ((rect.y + rect.height) > maxY) {
					maxY = rect.y + rect.height;
				}
			}
			// These four clamps also turn the infinite starting values into 0 when there are no
			// children.
			if (minX > 0) {
				minX = 0;
			}
			if (minY > 0) {
				minY = 0;
			}
			if (maxX < 0) {
				maxX = 0;
			}
			if (maxY < 0) {
				maxY = 0;
			}
			
			return new Rect(minX, minY, maxX - minX, maxY - minY);
		}		
		
		private void FireScrollChangeHandlers(Vector2 oldPosition, Vector2 newPosition)
		{
			if (ScrollChangeHandlerInvoker != null)
			{
				ScrollChangeHandlerInvoker(oldPosition, newPosition);
			}
		}
	}
}
