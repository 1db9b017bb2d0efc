/*
 * Lays out pages as equal-sized Groups side by side inside one wide container Group, and pages
 * between them by shifting the container's left offset. Adding a widget wraps it in a new page,
 * and SetNumberOfPages adds or removes pages at the end. Touch handlers hooked onto the container,
 * the pages and the added widgets scroll the container while a finger drags. On release, a quick
 * flick moves one page; otherwise a sine animation, advanced each frame by DrawWidget, snaps the
 * container to a page edge. While locked, touch scrolling, SetCurrentPage and SetPage do nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RenreTo.Gestures;

namespace RenreTo.GUI
{
	public class TouchPager : Group {
		/// <summary>
		/// Occurs when a new page is added to this pager. <see cref="PageAddedHandler"/>
		/// <seealso cref="PageAddedEvent"/>
		/// </summary>
		public event PageAddedHandler  OnPageAdded;

		/// <summary>
		/// Occurs when a page is removed from this pager. <see cref="PageRemovedHandler"/>
		/// <seealso cref="PageRemovedEvent"/>
		/// </summary>
		public event PageRemovedHandler OnPageRemoved;

		/// <summary>
		/// Occurs when the current page changes. <see cref="CurrentPageChangedHandler"/>
		/// <seealso cref="CurrentPageChangedEvent"/>
		/// </summary>
		public event CurrentPageChangedHandler OnCurrentPageChanged;

		/// <summary>
		/// Occurs when a a page animation is ended. <see cref="PageAnimationEndedHandler"/>
		/// <seealso cref="PageAnimationEndedEvent"/>
		/// </summary>
		public event PageAnimationEndedHandler OnPageAnimationEnded;

		/// <summary>
		/// Holds every page, so its width is the pager width times the page count. A left offset of
		/// -index * width shows that page.
		/// </summary>
		private Group container;
		private List<Group> pages = new List<Group>();

		/// <summary>
		/// Non-null only while a snap or page-change animation runs; DrawWidget clears it when it
		/// finishes.
		/// </summary>
		private SineInterpolator animationInterpolator;

		/// <summary>
		/// Scale for drag movement past either end of the container, recomputed in
		/// InternalInvalidate.
		/// </summary>
		private float slower = 1f;

		/// <summary>
		/// Time the current touch began, used to tell a quick flick from a slow drag.
		/// </summary>
		private float time;
		/// <summary>
		/// Sum of horizontal drag deltas since the touch began; its sign gives the flick direction.
		/// </summary>
		private float direction;
		private int currentPage;
		private bool pageLocked;
		private int pageSerial;


		public TouchPager(string name) : base(name)
		{
			container.SetAllMeasuresAbsolute(true);
		}

		public TouchPager(string name, int numberOfPages) : base(name)
		{
			SetNumberOfPages(numberOfPages);
			SetStyle(GUIStyle.none);
		}

		public TouchPager(string name, string text, int numberOfPages) : base(name, new GUIContent(text))
		{
			SetNumberOfPages(numberOfPages);
			SetStyle(GUIStyle.none);
		}

		public TouchPager(string name, Texture image, int numberOfPages) : base(name, new GUIContent(image))
		{
			SetNumberOfPages(numberOfPages);
			SetStyle(GUIStyle.none);
		}

		public TouchPager(string name, GUIContent content, int numberOfPages) : base(name, content)
		{
			SetNumberOfPages(numberOfPages);
		}

		public override W Get<W> (string name)
		{
			// Each child of the container is a page Group, so this searches page by page and
			// returns the match from the first page that has one.
			foreach(Widget child in container.GetChildren())
			{
				Group chi = child as Group;
				if(chi != null && chi.Get(name) != null)
					return chi.Get<W>(name);
			}
			return null;
		}

		public W[] GetAll<W>(string name) where W : Widget
		{
			List<W> all = new List<W>();
			foreach(Widget child in container.GetChildren())
			{
				Group chi = child as Group;
				if(chi != null && chi.Get(name) != null)
					all.Add(chi.Get<W>(name));
			}
			return all.ToArray();
		}

		public Widget GetPage(int index)
		{
			if(this.pages.Count > index && index >= 0)
				return this.pages[index];
			return null;
		}

		public void SetPage(int index, Widget widget)
		{
			// The widget is appended to an existing page as is; unlike Add(Widget), it is neither
			// resized nor given the gesture handlers.
			if(pageLocked)
				return;

			if(this.pages.Count > index && index >= 0)
				if(widget != null)
					this.pages[index].Add(widget);
		}

		public override void Add (Widget widget)
		{
			if(widget == null)
				return;

			// Each added widget fills a whole page, and its touch events also drive paging. The
			// event hooks reach down through every nested Container.
			Vector2 size = new Vector2(this.width.Value, this.height.Value);
			widget.SetSize(size.x, size.y);
			this.InstallEvents(widget);

			Group page = Add();
			page.Add(widget);
		}

		// After a removal the current page is at most the last one.
		private void KeepCurrentPageInRange()
		{
			// With no pages left this clamps to 0.
			if(this.currentPage >= this.pages.Count)
				this.currentPage = Mathf.Max(this.pages.Count - 1, 0);
		}

		public Group Add()
		{
			Vector2 size = new Vector2(this.width.Value, this.height.Value);
			// The serial grows with every page ever added, so page names stay distinct within this
			// pager even after removals.
			Group newPage = new Group("TouchPager_" + this.pageSerial++ + GetHashCode());
			newPage.SetAllMeasuresAbsolute(true);
			newPage.SetSize(size.x, size.y);
			newPage.SetStyle(GUIStyle.none);
			// Pages start hidden; EnablePages below decides which ones are shown.
			newPage.SetVisibility(Visibility.Gone);
			// This offset is only provisional; Resize below repositions every page at width *
			// index.
			newPage.SetLeftOffset(this.GetSize().x * this.pages.Count - 1);
			newPage.OnTouchBegan += this.OnContainerTouchBegan;
			newPage.OnTouchEnded += this.OnContainerTouchEnded;
			newPage.OnDrag += this.OnContainerDrag;
			this.container.Add(newPage);
			this.pages.Add(newPage);
			this.Resize();
			this.EnablePages(this.currentPage, this.currentPage);

			this.FirePageAddedEvent(newPage, this.pages.IndexOf(newPage));

			return newPage;
		}

		public override bool Remove (string name)
		{
			Group page = ((Group)container.Get(name));
			if(page != null)
			{
				this.UninstallEvents(container.Get(name));
				this.container.Remove(name);
				this.pages.Remove(page);
				this.KeepCurrentPageInRange();
				this.FirePageRemoved(page);
				return true;
			}
			return false;
		}

		public override bool Remove (Widget widget)
		{
			// The lookup is by the widget's own name among the container's children, so this
			// removes the widget only if it is itself a page.
			Group page = ((Group)container.Get(widget.GetName()));

			if(page != null)
			{
				// Removing the current page releases the lock, so paging can move off the
				// now-missing page.
				if(this.currentPage == this.pages.IndexOf(page))
					this.pageLocked = false;

				this.UninstallEvents(widget);
				this.container.Remove(widget.GetName());
				this.pages.Remove(page);
				this.KeepCurrentPageInRange();

				this.FirePageRemoved(page);

				return true;
			}
			return false;
		}

		public override void RemoveAll ()
		{
			this.pageLocked = false;
			foreach (Widget page in pages)
			{
				this.UninstallEvents(page);
				this.FirePageRemoved(page);
			}
			this.pages.Clear();
			this.container.RemoveAll();
			this.currentPage = 0;
		}

		public bool Remove()
		{
			// Needs at least one page; with none, the index is -1 and the list indexer throws.
			Group page = this.pages[this.pages.Count - 1];
			if(page != null)
			{
				if(this.currentPage == this.pages.IndexOf(page))
					this.pageLocked = false;
				this.pages.Remove(page);
				this.container.Remove(page);
				this.KeepCurrentPageInRange();
				
				this.FirePageRemoved(page);
				
				return true;
			}
			return false;
		}

		public void SetPageLocked(bool locked)
		{
			this.pageLocked = locked;
		}

		private void FirePageRemoved(Widget widget)
		{
			// A page made by Add(Widget) holds that widget first, so listeners get the widget
			// itself; an empty page is reported as the page.
			List<Widget> children = new List<Widget>(((Group)widget).GetChildren());
			if(children.Count > 0)
			{
				this.FirePageRemovedEvent(children[0]);
			}
			else
			{
				this.FirePageRemovedEvent(widget);
			}
		}

		/// <summary>
		/// Sets the number of pages in this touch pager.
		/// </summary>
		/// <param name='pages'>
		/// The number of pages this touch pager have.
		/// </param>
		/// <see cref="GetNumberOfPages"/>
		public void SetNumberOfPages(int pages)
		{
			if(this.pages.Count == pages)
				return;

			if(pages > this.pages.Count)
			{
				for (int i = this.pages.Count; i < pages; i++) 
				{
					Add();
				}
			}
			else 
			{
				// Removes pages from the end down to the requested count; a negative count is
				// treated as 0. For example, going from 5 pages to 2 removes pages 4, 3 and 2.
				for (int i = this.pages.Count - 1; i >= Mathf.Max(pages, 0); i--) 
				{
					Remove();
				}
			}
		}

		/// <summary>
		/// Gets the number of pages in this touch pager.
		/// </summary>
		/// <returns>
		/// The number of pages in this touch pager.
		/// </returns>
		public int GetNumberOfPages()
		{
			return this.pages.Count;
		}

		/// <summary>
		/// Sets the current page with an animation.
		/// </summary>
		/// <param name='index'>
		/// The index in the range of [0, pages - 1].
		/// </param>
		/// <see cref="GetCurrentPage"/>
		public void SetCurrentPage(int index)
		{
			if(pageLocked || index > pages.Count - 1 || index < 0 || index == this.currentPage)
				return;

			int oldCurrentPage = this.currentPage;
			// The index changes at once; only the visual scroll is animated, and
			// OnPageAnimationEnded fires when it completes.
			this.currentPage = index;
			this.EnablePages(this.currentPage, oldCurrentPage);

			int vector = this.currentPage - oldCurrentPage;
			if(vector > 0) 
			{
				// Both branches pass the distance from the current offset to the target -index *
				// width, then the current offset, over 0.5 seconds. For example, with a width of
				// 300, going from page 0 (offset 0) to page 2 gives a distance of -600.
				this.animationInterpolator = new SineInterpolator(0, Mathf.PI / 2, 
				                                                 - this.currentPage * GetWidthInPixels() - container.GetLeftOffset(), 
				                                                 this.container.GetLeftOffset(), 
				                                                 0.5f);
			}
			else if (vector < 0) 
			{
				this.animationInterpolator = new SineInterpolator(0, Mathf.PI / 2, 
				                                                 - this.container.GetLeftOffset() - this.currentPage * GetWidthInPixels(), 
				                                                 this.container.GetLeftOffset(), 
				                                                 0.5f);
			}
			
			this.FireCurrentPageChangedEvent(oldCurrentPage);
		}

		/// <summary>
		/// Gets the current page.
		/// </summary>
		/// <returns>
		/// The current page.
		/// </returns>
		/// <see cref="SetCurrentPage"/>
		public int GetCurrentPage()
		{
			return this.currentPage;
		}

		private void EnablePages(int newIndex, int oldIndex)
		{
			int minIndex = Mathf.Min(oldIndex, newIndex);
			int maxIndex = Mathf.Max(oldIndex, newIndex);

			// Only pages from the old to the new index stay visible, plus one neighbour. For
			// example, moving from 1 to 3 of 5 pages shows pages 1 to 4. When both indexes are
			// equal, the next page is shown, or the previous one if the current page is the last.
			for(int i = 0; i < pages.Count; i++)
				if(pages[i].GetVisibility().Equals(Visibility.Visible))
					pages[i].SetVisibility(Visibility.Gone);

			for(int i = minIndex; i <= maxIndex; i++)
				pages[i].SetVisibility(Visibility.Visible);

			if(maxIndex == newIndex && newIndex < pages.Count - 1)
				pages[newIndex + 1].SetVisibility(Visibility.Visible);
			else if(minIndex == newIndex && newIndex > 0)
				pages[newIndex - 1].SetVisibility(Visibility.Visible);
		}

		private void CreateContainer()
		{
			Vector2 size = new Vector2(this.width.Value, this.height.Value);
			this.container = new Group("TouchPager_Container");			
			this.container.SetStyle(GUIStyle.none);
			this.container.SetLeftOffset(0);
			this.container.SetTopOffset(0);
			this.container.SetSize(size.x, size.y, true);
			this.container.OnDrag += OnContainerDrag;
			this.container.OnTouchEnded += OnContainerTouchEnded;
			this.container.OnTouchBegan += OnContainerTouchBegan;
			// Added through base.Add, because this class's Add override would wrap the container
			// in a page.
			base.Add(this.container);
		}

		/// <summary>
		/// Installs the events of the gesture handler in the widget passed as parameter and if the widget is a paren widget
		/// the method will do a recursive call to install the events in the children.
		/// </summary>
		/// <param name='widget'>
		/// <see cref="Widget"/>
		/// </param>
		private void InstallEvents(Widget widget)
		{
			widget.OnTouchBegan += OnContainerTouchBegan;
			widget.OnTouchEnded += OnContainerTouchEnded;
			widget.OnDrag += OnContainerDrag;
			
			if(widget is Container)
			{
				IEnumerable<Widget> children = ((Container)widget).GetChildren();
				foreach(Widget child in children)
				{
					this.InstallEvents(child);
				}
			}
		}

		/// <summary>
		/// Uninstalls the events of the gesture handler in the widget passed as parameter and if the widget is a paren widget
		/// the method will do a recursive call to uninstall the events in the children.
		/// </summary>
		/// <param name='widget'>
		/// <see cref="Widget"/>.
		/// </param>
		private void UninstallEvents(Widget widget)
		{
			widget.OnTouchBegan -= OnContainerTouchBegan;
			widget.OnTouchEnded -= OnContainerTouchEnded;
			widget.OnDrag -= OnContainerDrag;
			
			if(widget is Container)
			{
				IEnumerable<Widget> children = ((Container)widget).GetChildren();
				foreach(Widget child in children)
				{
					this.UninstallEvents(child);
				}
			}
		}

		private void FirePageAddedEvent(Widget page, int index)
		{
			if(this.OnPageAdded != null)
			{
				this.OnPageAdded(new PageAddedEvent(this, page, index, pages.Count));
			}
		}

		private void FirePageRemovedEvent(Widget page)
		{
			if(this.OnPageRemoved != null)
			{
				this.OnPageRemoved(new PageRemovedEvent(this, page, pages.Count));
			}
		}

		private void FireCurrentPageChangedEvent(int oldCurrentPage)
		{
			if(this.OnCurrentPageChanged != null)
			{
				this.OnCurrentPageChanged(new CurrentPageChangedEvent(this, oldCurrentPage, this.currentPage));
			}
		}

		private void FirePageAnimationEndedEvent()
		{
			if(this.OnPageAnimationEnded != null)
			{
				this.OnPageAnimationEnded(new PageAnimationEndedEvent(this));
			}
		}

		private void OnContainerTouchBegan(TouchBeganEvent e)
		{
			if(!pageLocked)
			{
				this.time = Time.time;
				this.direction = 0;
			}
			// Forwarded even while locked, so this pager's own touch listeners still fire.
			this.PerformTouchBegan(e);
		}


		private void OnContainerDrag(DragEvent e)
		{
			if(!pageLocked)
			{
				this.direction += e.Touch.DeltaPosition.x;
				
				// Past the first page while dragging right, or past the last page while dragging
				// left, movement is damped by slower. For example, a width of 400 and a screen
				// height of 800 give 0.25, so a 20 px drag moves 5 px.
				if((container.GetLeftOffset() > 0 && e.Touch.DeltaPosition.x > 0) || 
				   (container.GetLeftOffset() + container.GetWidthInPixels() <= GetWidthInPixels() && 
				    e.Touch.DeltaPosition.x < 0)) 
				{
					this.container.SetLeftOffset(container.GetLeftOffset() + e.Touch.DeltaPosition.x * slower);
				}
				else
				{
					this.container.SetLeftOffset(container.GetLeftOffset() + e.Touch.DeltaPosition.x);
				}
				
				// The current page switches once more than half of the next page is in view. For
				// example, with a width of 300 and an offset of -400, |-400 - 150| / 300 truncates
				// to page 1.
				int page = (int)(Mathf.Abs(container.GetLeftOffset() - GetWidthInPixels() * 0.5f) / GetWidthInPixels());
				if(this.currentPage != page && page < pages.Count && page >= 0)
				{
					int oldPage = this.currentPage;
					this.currentPage = page;
					EnablePages(this.currentPage, oldPage);
					this.FireCurrentPageChangedEvent(oldPage);
				}
			}
		}

		private void OnContainerTouchEnded(TouchEndedEvent e)
		{
			if(!pageLocked)
			{
				// A release within 0.25 s after more than 5 px of net movement counts as a flick.
				// A leftward (negative) flick goes to the next page, and a rightward one to the
				// previous page.
				if(Time.time - this.time <= 0.25f && Mathf.Abs(direction) > 5)
				{
					int next = this.GetCurrentPage() - (int)Mathf.Sign(this.direction);
					if(next < pages.Count && next >= 0)
					{
						SetCurrentPage(next);
						return;
					}
				}
				
				// Otherwise the container snaps to a page edge, based on how far it sits into the
				// current page.
				int offset = this.AnimationOffset();
				
				if(offset == 0)
					return;
				
				// When pulled right of the first page, the offset animates back to 0.
				if(container.GetLeftOffset() >= 0)
				{
					float duration = Mathf.Abs(offset / GetWidthInPixels());
					this.animationInterpolator = new SineInterpolator(Mathf.PI / 2, Mathf.PI, offset, 0, duration);
				} 
				else if(container.GetLeftOffset() + container.GetWidthInPixels() <= GetWidthInPixels() || 
				        offset < GetWidthInPixels() * 0.5f)
				{				
					// Under half a page in (or past the last page), it snaps back toward the
					// earlier edge. For example, with a width of 300 and an offset of -400, the
					// remainder is 100, so it moves +100 to -300 in about 0.33 s.
					float duration = Mathf.Abs(offset / GetWidthInPixels());
					this.animationInterpolator = new SineInterpolator(0, Mathf.PI / 2, offset, container.GetLeftOffset(), duration);
				} 
				else 
				{
					// Otherwise it moves forward to the next edge. For example, an offset of -500
					// gives a remainder of 200, so it moves -100 to -600, which is page 2.
					float duration = Mathf.Abs((GetWidthInPixels() - offset) / GetWidthInPixels());
					this.animationInterpolator = new SineInterpolator(0, Mathf.PI / 2, offset - GetWidthInPixels(), container.GetLeftOffset(), duration);
				}
			}		
			this.PerformTouchEnded(e);
		}

		private int AnimationOffset()
		{
			float leftOffset = Mathf.Abs(container.GetLeftOffset());
			// Offset into the current page, in whole pixels: the absolute left offset modulo the
			// pager width.
			int times = (int) (leftOffset / GetSize().x);
			return (int)(leftOffset - (times * GetSize().x));
		}

		protected override void DrawWidget ()
		{
			if(this.animationInterpolator != null)
			{
				this.container.SetLeftOffset(this.animationInterpolator.Interpolate());
				if(this.animationInterpolator.HasFinished())
				{
					this.animationInterpolator = null;
					this.FirePageAnimationEndedEvent();
				}
			}
			base.DrawWidget();
		}

		public override void InternalInvalidate ()
		{
			base.InternalInvalidate();
			// The container is created lazily here, on the first invalidation.
			if(this.container == null)
				this.CreateContainer();

			this.Resize();
			this.slower = GetWidthInPixels() / (GUIManager.GetScreenHeight() * 2);
		}

		private void Resize()
		{
			Vector2 size = new Vector2(this.width.Value, this.height.Value);
			// With no pages, the container is still one pager wide.
			float numPages = this.pages.Count == 0 ? 1 : this.pages.Count;
			container.SetSize(size.x * numPages, size.y);

			for(int i = 0; i < this.pages.Count; i++)
			{
				this.pages[i].SetSize(size.x, size.y);
				this.pages[i].SetLeftOffset(this.GetSize().x * i);
				this.pages[i].SetTopOffset(0);
			}
			// Resizing snaps the container onto the current page, dropping any partial drag. For
			// example, with 3 pages of 300 and page 1 current, the offset becomes -300.
			this.SetCurrentPagePosition(this.currentPage);
		}

		private void SetCurrentPagePosition(float currentPage)
		{
			container.SetLeftOffset(- currentPage * GetWidthInPixels());
		}
	}
}
