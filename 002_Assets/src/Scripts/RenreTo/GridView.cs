using System.Collections.Generic;
using RenreTo.Gestures;
using UnityEngine;

namespace RenreTo.GUI {
	/// <summary>
	/// Just like the ScrollView, but uses the organizes the rows and columns fitting to the viewRect.
	/// </summary>
	public class GridView : ScrollView {
		
		public event TapItemHandler OnTapItem {
			add {
				ItemTapInvoker += value;
			}
			
			remove {
				ItemTapInvoker -= value;
			}
		}
		
		/// <summary>
		/// Static and computed once, on first use of GridView, from the values at that moment;
		/// later changes to the relative height or orientation are not reflected. Example: 768 /
		/// 1536 = 0.5.
		/// </summary>
		private static float SCALE_FACTOR = (float) GUIManager.RelativeHeight / (float) GUIManager.GetScreenHeight();
		
		private Offsets padding = new Offsets();
		/// <summary>
		/// Item tapped invoker.
		/// </summary>
		private TapItemHandler ItemTapInvoker;
		
		private Vector2 delta = Vector2.zero;
		private LinearInterpolator dampInterpolator;
		
		/// <summary>
		/// How many childs per row should be displayed.
		/// </summary>
		public int ChildsPerRow {
			get;
			set;
		}
		
		/// <summary>
		/// The spacing between each item.
		/// </summary>
		private float itemMargin;
		
		/// <param name="name">Name of the GridView</param>
		public GridView( string name ) : this( name, new Rect( 0, 0, 0, 0 ), false, false ) {}
		
		/// <param name="name">Name of the ScrollView</param>
		/// <param name="alwaysShowHorizontal">Always show the horizontal scroll bar?</param>
		/// <param name="alwaysShowVertical">Always show the vertical scroll bar?</param>
		public GridView( string name, bool alwayShowHorizontal, bool alwayShowVertical ) : this( name, new Rect( 0, 0, 0, 0 ), alwayShowHorizontal, alwayShowVertical ) {}
		
		/// <param name="name">Name of the ScrollView</param>
		/// <param name="viewRect">View area</param>
		public GridView( string name, Rect viewRect ) : this( name, viewRect, false, false ) {}
		
		/// <param name="name">Name of the ScrollView</param>
		/// <param name="viewRect">View area</param>
		/// <param name="alwaysShowHorizontal">Always show the horizontal scroll bar?</param>
		/// <param name="alwaysShowVertical">Always show the vertical scroll bar?</param>
		public GridView( string name, Rect viewRect, bool alwayShowHorizontal, bool alwayShowVertical ) : base( name, viewRect, alwayShowHorizontal, alwayShowVertical ) {
			adjustViewRectAutomatically = true;
			itemMargin = 10.0f;
			
			// The grid itself drags and resets on touch too, so dragging empty space between items
			// also scrolls.
			OnDrag += OnItemDragMethod;
			OnTouchBegan += OnItemTouchBeganMethod;
			OnTouchEnded += OnItemTouchEndedMethod;
		}

		public virtual void SetPadding( Offsets padding ) {
			this.padding = padding;
			Invalidate();
		}

		public virtual Offsets GetPadding() {
			return padding;
		}

		/// <summary>
		/// Adds a Widget into the Grid View as an item.
		/// </summary>
		/// <param name="widget">Item to add into the Grid View.</param>
		public override void Add( Widget widget ) {
			AddItem( widget );
		}

		/// <summary>
		/// Removes the specified widget from the Control.
		/// </summary>
		/// <param name="widget">The widget to be removed from the Control.</param>
		/// <returns>True if successful, False if not.</returns>
		public override bool Remove( Widget widget ) {
			return RemoveItem( widget );
		}

		/// <summary>
		/// Removes the specified widget by name from the Control.
		/// </summary>
		/// <param name="name">The name of the widget to be removed from the Control.</param>
		/// <returns>True if successful, False if not.</returns>
		public override bool Remove( string name ) {
			return RemoveItem( name );
		}
		
		/// <summary>
		/// Adds an item to GridView without changing its world position.
		/// </summary>
		/// <param name="item">Item to add to GridView.</param>
		public void AddItem( Widget item ) {
			// Adding the same widget twice is ignored, so its handlers are never subscribed twice.
			if ( children.ContainsValue( item ) )
				return;
			
			item.OnDrag += OnItemDragMethod;
			item.OnTap += OnItemTappedMethod;
			item.OnTouchBegan += OnItemTouchBeganMethod;
			item.OnTouchEnded += OnItemTouchEndedMethod;
			
			base.Add( item );
			Invalidate();
		}
		
		/// <summary>
		/// Removes an item from GridView without changing its world position.
		/// </summary>
		/// <param name="item">Item to remove from GridView.</param>
		public bool RemoveItem( Widget item ) {
			// Removing handlers that were never added has no effect, so this is harmless for
			// non-children.
			item.OnDrag -= OnItemDragMethod;
			item.OnTap -= OnItemTappedMethod;
			item.OnTouchBegan -= OnItemTouchBeganMethod;
			item.OnTouchEnded -= OnItemTouchEndedMethod;
			
			Invalidate();
			return base.Remove( item );
		}
		
		/// <summary>
		/// Removes an item from GridView without changing its world position.
		/// </summary>
		/// <param name="item">Item's name to remove from GridView.</param>
		public bool RemoveItem( string itemName ) {
			// Returns false when no child has that name.
			if ( !childrenNames.Contains( itemName ) )
				return false;
			
			Widget item = children[itemName];
			
			item.OnDrag -= OnItemDragMethod;
			item.OnTap -= OnItemTappedMethod;
			item.OnTouchBegan -= OnItemTouchBeganMethod;
			item.OnTouchEnded -= OnItemTouchEndedMethod;
			
			Invalidate();
			return base.Remove( item );
		}
		
		/// <summary>
		/// Gets the item margin size
		/// </summary>
		/// <returns>The item margin.</returns>
		public virtual float GetItemMargin() {
			return itemMargin;
		}
		
		/// <summary>
		/// Sets the item margin.
		/// Thus new item margins will fit the new content size.
		/// </summary>
		/// <param name="itemMargin">Item margin.</param>
		public virtual void SetItemMargin( float itemMargin ) {
			this.itemMargin = itemMargin;
			Invalidate();
		}
		
		/// <summary>
		/// Sets the item margin.
		/// Thus new item margins will fit the new content size.
		/// </summary>
		/// <param name="itemMargin">Item margin.</param>
		public virtual void SetItemMargin( string itemMargin ) {
			this.itemMargin = Measure.Parse( itemMargin ).Value;
			Invalidate();
		}
		
		/// <summary>
		/// Sets the item margin.
		/// Thus new item margins will fit the new content size.
		/// </summary>
		/// <param name="itemMargin">Item margin.</param>
		public virtual void SetItemMargin( Measure itemMargin ) {
			this.itemMargin = itemMargin.Value;
			Invalidate();
		}

		/// <summary>
		/// Updates the positions of children in the calculated layout.
		/// </summary>
		public override void InternalInvalidate() {
			base.InternalInvalidate();
			
			// The maximum height of a row
			float maxHeight = 0;
			
			Vector2 pos = new Vector2( padding.Left.Value, padding.Top.Value );
			
			// Runs before positioning, so the computed margin replaces any margin set through
			// SetItemMargin whenever it applies.
			CalculateItemMargin();
			
			// Update items positions
			int row = 1;
			// Children are placed in childrenNames order, row by row. With padding left 5, width
			// 100, margin 10 and 3 per row, x goes 5, 115, 225, then wraps to 5. A new row moves
			// down by the tallest item of the row plus the margin. If ChildsPerRow is 0 or less,
			// row never equals it, so everything stays in one row.
			for ( int i = 0; i < GetChildCount(); i++ ) {
				string name = childrenNames[i];
				Widget child = children[name];
				
				child.SetAnchors( new Anchors( true, true, false, false ) ); // Use the Left and Top anchors
				child.SetLeftOffset( pos.x );
				child.SetTopOffset( pos.y );
				
				maxHeight = Mathf.Max( maxHeight, child.GetHeight().Value );
				
				// Update cursor
				pos.x += child.GetWidth().Value + itemMargin;
				
				// If child count per row reached, then go to new row
				if ( row == ChildsPerRow ) {
					pos.x = padding.Left.Value;
					pos.y += maxHeight + itemMargin;
					
					row = 1;
					
					maxHeight = 0;
				} else
					row++;
			}
		}
		
		private void CalculateItemMargin() {
			if( GetChildCount() > 0 ) {
				string name = childrenNames[0];
				Widget child = children[name];
				
				// The first child's width stands in for every item. Only applies with a nonzero
				// width and more than one item per row; otherwise the old margin stays.
				if( child.GetWidth().Value != 0 && ChildsPerRow > 1 ) {
					var totalWidth = child.GetWidth().Value * ChildsPerRow;					
					// Example: width 1000 at scale 0.5 gives 500; 3 items of 100 leave 200; 200 /
					// 2 = 100, floored, times 0.9 gives 90.
					itemMargin = Mathf.FloorToInt( ( GetWidth().Value * SCALE_FACTOR - totalWidth ) / ( ChildsPerRow - 1 ) ) * 0.9f;				
				}
			}
		}
		
		/// <summary>
		/// Invokes the item tap handlers.
		/// </summary>
		/// <param name="e">TapEvent</param>
		protected void FireItemTappedHandlers( TapEvent e ) {
			if ( ItemTapInvoker != null )
				ItemTapInvoker( e );
		}
		
		/// <summary>
		/// If the item is tapped, propagate the event to this controls tap invoker.
		/// </summary>
		/// <param name="e">Event.</param>
		private void OnItemTappedMethod( TapEvent e ) {
			// A tap stops any running fling.
			dampInterpolator = null;
			// If scrollView is dragging, you cant tap items
			if( Mathf.Abs( delta.x ) <= 5 ) {
				FireItemTappedHandlers( e );
			}
		}

		/// <summary>
		/// If the item is dragged, drag the scrollView.
		/// </summary>
		/// <param name="e">Event.</param>
		private void OnItemDragMethod( DragEvent e ) {
			// delta.y keeps only the latest frame's vertical step. It becomes the fling start
			// value.
			delta.y = e.Touch.DeltaPosition.y;
			delta.x += e.Touch.DeltaPosition.y;
			
			// Content moves with the finger, so the scroll position moves the opposite way.
			scrollPosition -= e.Touch.DeltaPosition;
		}
		
		/// <summary>
		/// While touch start of an item, reset delta.
		/// </summary>
		/// <param name="e">TouchBeganEvent</param>
		private void OnItemTouchBeganMethod( TouchBeganEvent e ) {
			delta = Vector2.zero;
		}
		
		/// <summary>
		/// When touch ends of an item, start dampening if delta was greater than 0. (Drag only not for tap)
		/// </summary>
		/// <param name="e">TouchEndedEvent</param>
		private void OnItemTouchEndedMethod( TouchEndedEvent e ) {
			if( Mathf.Abs( delta.y ) > 0 ) {
				// Duration grows with the last step, clamped to 0.5–1.5. A step of 40 gives 1.0,
				// 10 rises to 0.5, and 100 is capped at 1.5.
				dampInterpolator = new LinearInterpolator( delta.y, 0f, Mathf.Clamp( Mathf.Abs( delta.y * 0.025f), 0.5f, 1.5f ) );
			}
		}
		

		/// <summary>
		/// Draw this instance.
		/// </summary>
		protected override void DrawWidget() {
			if( dampInterpolator != null ) {
				if( dampInterpolator.HasFinished() ) {
					dampInterpolator = null;
				} else {
					// Applied each time the widget is drawn until the interpolator reports it has
					// finished.
					scrollPosition.y -= dampInterpolator.Interpolate();
				}
			}
			base.DrawWidget();
		}
	}
}
