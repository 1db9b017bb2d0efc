/*
 * Event payload types: each holds the object that raised it and read-only data fixed at
 * construction, with no setters. Page added and removed events carry the page widget and a page
 * count, the current-page event carries the old and new indices, and the animation-ended event
 * carries only its source.
 */
using System;

namespace RenreTo.GUI
{
	public class Event {
		private object source;
		
		public Event(object source) {
			this.source = source;
		}
		
		public object Source {
			get {
				return source;
			}
		}
	}

	public class PageRemovedEvent : Event {

		private Widget page;
		private int numberOfPages;

		public PageRemovedEvent(object source, Widget page, int numberOfPages)
		: base(source) {
			this.numberOfPages = numberOfPages;
			this.page = page;
		}

		public int NumberOfPages {
			get {
				return numberOfPages;
			}
		}

		public Widget Page {
			get {
				return page;
			}
		}
	}

	public class CurrentPageChangedEvent : Event {
		
		private int oldCurrentPage;
		private int newCurrentPage;

		/// <summary>
		/// The old page comes first, and both are plain ints, so swapped arguments still compile.
		/// </summary>
		public CurrentPageChangedEvent(object source, int oldPage, int newPage)
			: base(source) {
			this.oldCurrentPage = oldPage;
			this.newCurrentPage = newPage;
		}
		
		public int OldCurrentPage {
			get {
				return oldCurrentPage;
			}
		}
		
		public int NewCurrentPage {
			get {
				return newCurrentPage;
			}
		}
	}

	public class PageAnimationEndedEvent : Event {
		
		public PageAnimationEndedEvent(object source) : base(source) {
		}
	}

	public class PageAddedEvent : Event {
		private int pageIndex;
		private Widget page;
		private int numberOfPages;
		
		/// <summary>
		/// The index and the page count are both int, so swapping them at a call site compiles
		/// without complaint; the index comes before the count.
		/// </summary>
		public PageAddedEvent(object source, Widget page, int index, int numberOfPages) 
			: base(source) {
			this.page = page;
			this.pageIndex = index;
			this.numberOfPages = numberOfPages;
		}
		
		public int Index {
			get {
				return pageIndex;
			}
		}
		
		public Widget Page {
			get {
				return page;
			}
		}
		
		public int NumberOfPages {
			get {
				return numberOfPages;
			}
		}
	}
}
