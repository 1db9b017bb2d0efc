using UnityEngine;
namespace RenreTo.GUI {
	/// <summary>
	/// Class representing the PageIndicatorIndicator widget or simply PageIndicator.
	/// </summary>
	public class PageIndicator : Widget {
		/// <summary>
		/// Gap between dots in unscaled units. It is multiplied by scaleFactor together with the
		/// dot size.
		/// </summary>
		protected float spacing;
		protected int currentPage;
		protected int pageCount;
		
		private float initialPosition;
		private float scaleFactor;
		
		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.PageIndicator"/> class with
		/// the specified name.
		/// </summary>
		/// <param name='name'>
		/// The name of the widget.
		/// </param>
		public PageIndicator(string name) : base(name) { }
		
		/// <summary>
		/// Destroy this instance and perform any necessary cleanup.
		/// Call it when this instance will not be used anymore.
		/// </summary>
		public override void Destroy() {
			base.Destroy();
		}
		
		#endregion // Constructor
		
		#region Methods
		/// <summary>
		/// Sets the spacing of the pages.
		/// </summary>
		/// <param name='spacing'>
		/// The spacing.
		/// </param>
		public void SetSpacing(float spacing) {
			this.spacing = spacing;
			Invalidate();
		}
		
		/// <summary>
		/// Gets the spacing of the pages.
		/// </summary>
		/// <returns>
		/// The spacing.
		/// </returns>
		public float GetSpacing() {
			return spacing;
		}
		
		/// <summary>
		/// Sets the current page.
		/// </summary>
		/// <param name='currentPage'>
		/// The current page.
		/// </param>
		public void SetCurrentPage([NotScalable] int currentPage) {
			// Clamped to 0..pageCount-1, so set the page count first. With pageCount 0 the result
			// is -1, and no dot is highlighted.
			this.currentPage = Mathf.Clamp(currentPage, 0, pageCount - 1);
			Invalidate();
		}
		
		/// <summary>
		/// Gets the current page.
		/// </summary>
		/// <returns>
		/// The current page.
		/// </returns>
		public int GetCurrentPage() {
			return currentPage;
		}
		
		/// <summary>
		/// Sets the number of the pages.
		/// </summary>
		/// <param name='pageCount'>
		/// The page count.
		/// </param>
		public void SetPageCount([NotScalable] int pageCount) {
			// Negative counts become 0, and the current page is re-clamped to the new range.
			this.pageCount = Mathf.Max(pageCount, 0);
			currentPage = Mathf.Clamp(currentPage, 0, this.pageCount - 1);
			Invalidate();
		}
		
		/// <summary>
		/// Gets the total number of pages.
		/// </summary>
		/// <returns>
		/// The number of pages.
		/// </returns>
		public int GetPageCount() {
			return pageCount;
		}
		
		/// <summary>
		/// Gets the preferred size of this PageIndicator.
		/// The PageIndicator will be rendered without images if style is null.
		/// </summary>
		/// <returns>
		/// The preferred size.
		/// </returns>
		public override Vector2 GetPreferredSize() {
			Vector2 preferredSize = new Vector2(0f, 0f);
			if (style == null || style.normal.background == null) {
				return preferredSize;
			}
			// Example: 10-pixel dots, 3 pages, spacing 5 and scaleFactor 1.5 give (30 + 10) * 1.5
			// = 60 wide. A 10-pixel-high dot gives 15 high.
			preferredSize.x = (style.normal.background.width * pageCount + spacing * (pageCount - 1)) * scaleFactor;
			preferredSize.y = style.normal.background.height * scaleFactor;
			return preferredSize;
		}
		
		/// <summary>
		/// Revalidate the object.
		/// </summary>
		public override void InternalInvalidate() {
			base.InternalInvalidate();
			if (GetStretchMode().Equals(Widget.StretchMode.Vertical)) {
				// Vertical stretch scales by screen height; every other mode scales by screen
				// width.
				scaleFactor = (float) GUIManager.GetScreenHeight() / GUIManager.RelativeHeight;
			}
			else {
				scaleFactor = (float) GUIManager.GetScreenWidth() / GUIManager.RelativeWidth;
			}
			Rect rect = GetRect();
			// Computed after scaleFactor because GetPreferredSize uses it. The offset centres the
			// row of dots horizontally in the widget.
			initialPosition = (rect.width - GetPreferredSize().x) * 0.5f;
		}
		
		#endregion // Methods
		
		protected override void DrawWidget() {
			if (style == null || style.normal.background == null) {
				return;
			}
			Rect rect = GetRect();
			UnityEngine.GUI.BeginGroup(rect);
			for (int i = 0; i < pageCount; i++) {
				// Coordinates are relative to the group begun above. Each dot is centred
				// vertically.
				Rect r = new Rect(initialPosition + (style.normal.background.width + spacing) * scaleFactor * i, (rect.height - style.normal.background.height * scaleFactor) * 0.5f, style.normal.background.width * scaleFactor, style.normal.background.height * scaleFactor);
				// Without an active background, the current page is drawn like the others.
				if (i == currentPage && style.active.background != null) {
					UnityEngine.GUI.DrawTexture(r, style.active.background);
				}
				else {
					UnityEngine.GUI.DrawTexture(r, style.normal.background);
				}
			}
			UnityEngine.GUI.EndGroup();
		}
	}
}
