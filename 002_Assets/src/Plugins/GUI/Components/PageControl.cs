using RenreTo.Gestures;
using UnityEngine;
namespace RenreTo.GUI {
	/// <summary>
	/// Class representing the PageControl widget or simply PageControl.
	/// A PageControl is a widget that supports multiple pages. At any given time
	/// only a single page is shown.
	/// </summary>
	public class PageControl : Group {
		private static readonly float DOT_SIZE										= 6;
		private static readonly float DOT_SPACE										= 10;
		private static readonly Texture NORMAL_DOT_TEXTURE							= Resources.Load("GUI/Skin/PageControl_Normal", typeof(Texture)) as Texture;
		private static readonly Texture SELECTED_DOT_TEXTURE						= Resources.Load("GUI/Skin/PageControl_Selected", typeof(Texture)) as Texture;
		/// <summary>
		/// Defaults to one page. The name-only constructor never calls Initialize, so it builds no
		/// dots or touch areas until SetNumberOfPages is given a count other than 1.
		/// </summary>
		private int numberOfPages													= 1;
		private int currentPage														= 0;
		private Group pageIndicatorsGroup											= null;
		private CurrentPageChangedHandler CurrentPageChangedInvoker					= null;
		
		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.PageControl"/> class.
		/// </summary>
		/// <param name='name'>
		/// Name.
		/// </param>
		public PageControl(string name) : base(name) {}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.PageControl"/> class.
		/// </summary>
		/// <param name='name'>
		/// Name.
		/// </param>
		/// <param name='numberOfPages'>
		/// Number of pages.
		/// </param>
		public PageControl(string name, int numberOfPages) : base(name) {
			// Initialize is called explicitly because SetNumberOfPages returns early when the
			// count equals the default of 1. For other counts the children are built twice, and
			// the second pass replaces the first.
			SetNumberOfPages(numberOfPages);
			Initialize();
			SetStyle(GUIStyle.none);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.PageControl"/> class.
		/// </summary>
		/// <param name='name'>
		/// Name.
		/// </param>
		/// <param name='text'>
		/// Text.
		/// </param>
		/// <param name='numberOfPages'>
		/// Number of pages.
		/// </param>
		public PageControl(string name, string text, int numberOfPages) : base(name, new GUIContent(text)) {
			SetNumberOfPages(numberOfPages);
			Initialize();
			SetStyle(GUIStyle.none);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.PageControl"/> class.
		/// </summary>
		/// <param name='name'>
		/// Name.
		/// </param>
		/// <param name='image'>
		/// Image.
		/// </param>
		/// <param name='numberOfPages'>
		/// Number of pages.
		/// </param>
		public PageControl(string name, Texture image, int numberOfPages) : base(name, new GUIContent(image)) {
			SetNumberOfPages(numberOfPages);
			Initialize();
			SetStyle(GUIStyle.none);
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="RenreTo.GUI.PageControl"/> class.
		/// </summary>
		/// <param name='name'>
		/// Name.
		/// </param>
		/// <param name='content'>
		/// Content.
		/// </param>
		/// <param name='numberOfPages'>
		/// Number of pages.
		/// </param>
		public PageControl(string name, GUIContent content, int numberOfPages) : base(name, content) {
			SetNumberOfPages(numberOfPages);
			Initialize();
			SetStyle(GUIStyle.none);
		}
		
		#endregion // Constructor
		
		#region Events
		/// <summary>
		/// Occurs when current page changed.
		/// </summary>
		public event CurrentPageChangedHandler OnCurrentPageChanged {
			add {
				CurrentPageChangedInvoker += value;
			}
			remove {
				CurrentPageChangedInvoker -= value;
			}
		}
		
		#endregion // Events
		
		#region Methods
		/// <summary>
		/// Gets the current page of the PageControl.
		/// </summary>
		/// <returns>
		/// The current page.
		/// </returns>
		public int GetCurrentPage() {
			return currentPage;
		}
		
		/// <summary>
		/// Sets the current page of the PageControl.
		/// </summary>
		/// <param name='page'>
		/// Page.
		/// </param>
		public void SetCurrentPage(int page) {
			// Out-of-range pages are ignored, so tapping left on the first page or right on the
			// last does nothing. Selecting the page that is already current still fires the
			// changed event.
			if (page < numberOfPages && page >= 0 && numberOfPages != page) {
				int oldCurrentPage = currentPage;
				// Must run before currentPage is updated, because it uses the old value to switch
				// that dot back to the normal texture.
				SetImageForCurrentPage(page);
				currentPage = page;
				FireCurrentPageChanged(oldCurrentPage);
			}
		}
		
		/// <summary>
		/// Gets the number of pages of the PageControl.
		/// </summary>
		/// <returns>
		/// The number of pages.
		/// </returns>
		public int GetNumberOfPages() {
			return numberOfPages;
		}
		
		/// <summary>
		/// Sets the number of pages of the PageControl.
		/// </summary>
		/// <param name='numberOfPages'>
		/// Number of pages.
		/// </param>
		public void SetNumberOfPages(int numberOfPages) {
			// An unchanged count returns early without rebuilding the dots and touch areas.
			if ( this.numberOfPages == numberOfPages ) {
				return;
			}
			this.numberOfPages = numberOfPages;
			Initialize();
		}
		
		/// <summary>
		/// Initializes the PageControl.
		/// </summary>
		protected virtual void Initialize() {
			// Dots are DOT_SIZE wide with DOT_SPACE between them. For example, 3 pages give 3 * 6
			// + 2 * 10 = 38.
			float pageIndicatorsGroupWidth = numberOfPages * DOT_SIZE + ( numberOfPages - 1 ) * DOT_SPACE;
			// Step from one dot's left edge to the next: 6 + 10 = 16. Dot 2 then starts at 32 and
			// ends at 38, the group width.
			float space = DOT_SIZE + DOT_SPACE;
			
			// On rebuild, the old touch handlers are unhooked before every child is removed. They
			// are looked up by the same names they were created with.
			if (pageIndicatorsGroup != null) {
				pageIndicatorsGroup.Detach();
				Get ("PageControl_leftButton" + GetHashCode()).OnTouchBegan -= OnLeftButtonTouchBegan;
				Get ("PageControl_rightButton" + GetHashCode()).OnTouchBegan -= OnRightButtonTouchBegan;
			}
			RemoveAll();
			
			// Child names carry this instance's hash code, so each PageControl gets its own set of
			// names.
			pageIndicatorsGroup = new Group("PageControl_IndicatorGroup_" + GetHashCode());
			pageIndicatorsGroup.SetSize(pageIndicatorsGroupWidth, DOT_SIZE);
			pageIndicatorsGroup.SetAllAnchors(true);
			pageIndicatorsGroup.SetStyle(GUIStyle.none);
			Add(pageIndicatorsGroup);
			
			for ( int i = 0; i < numberOfPages; i++ ) {
				// SetImageForCurrentPage finds dots by this exact name pattern, so keep both in
				// step.
				Image image = new Image("PageControl_" + i + GetHashCode());
				pageIndicatorsGroup.Add(image);
				image.SetSize(DOT_SIZE, DOT_SIZE);
				image.SetLeftOffset(space * i);
				image.SetTopOffset(0);
				image.SetStyle(GUIStyle.none);
				image.SetImage(NORMAL_DOT_TEXTURE);
			}
			
			// Each touch area covers half the control's width as read at this moment. The width is
			// not recomputed here when the size changes later.
			float width = GetSize().x * 0.5f;
			
			//View on which the left button action will be performed
			Button leftButton = new Button("PageControl_leftButton"	+ GetHashCode());
			leftButton.SetBottomAnchor(true);
			leftButton.SetTopAnchor(true);
			leftButton.SetLeftAnchor(true);
			leftButton.SetWidth(width);
			leftButton.SetStyle(GUIStyle.none);
			leftButton.OnTouchBegan += OnLeftButtonTouchBegan;
			Add(leftButton);
			
			//View on which the right button action will be performed
			Button rightButton = new Button("PageControl_rightButton" + GetHashCode());
			rightButton.SetBottomAnchor(true);
			rightButton.SetTopAnchor(true);
			rightButton.SetRightAnchor(true);
			rightButton.SetWidth(width);
			rightButton.SetStyle(GUIStyle.none);
			rightButton.OnTouchBegan += OnRightButtonTouchBegan;
			Add(rightButton);
			
			// Restores the highlight for the current page after the dots are recreated.
			SetImageForCurrentPage(currentPage);
		}
		
		private void OnLeftButtonTouchBegan(TouchBeganEvent e) {
			SetCurrentPage(currentPage - 1);
		}
		
		private void OnRightButtonTouchBegan(TouchBeganEvent e) {
			SetCurrentPage(currentPage + 1);
		}
		
		/// <summary>
		/// Resets the dot at currentPage to the normal texture and highlights the dot at index.
		/// Does nothing before the first Initialize, and dots that are not found are skipped.
		/// </summary>
		private void SetImageForCurrentPage(int index) {
			if (pageIndicatorsGroup == null) {
				return;
			}
			Image currentPageImage = pageIndicatorsGroup.Get ("PageControl_" + currentPage + GetHashCode()) as Image;
			if (currentPageImage != null) {
				currentPageImage.SetImage(NORMAL_DOT_TEXTURE);
			}
			Image selectedPageImage = pageIndicatorsGroup.Get ("PageControl_" + index + GetHashCode()) as Image;
			if (selectedPageImage != null) {
				selectedPageImage.SetImage(SELECTED_DOT_TEXTURE);
			}
		}
		
		private void FireCurrentPageChanged(int oldCurrentPage) {
			if (CurrentPageChangedInvoker != null)
			{
				CurrentPageChangedInvoker(new CurrentPageChangedEvent(this, oldCurrentPage, currentPage));
			}
		}
		#endregion // Methods		
	}
}
