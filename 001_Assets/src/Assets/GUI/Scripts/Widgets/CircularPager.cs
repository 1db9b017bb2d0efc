/*
 * A horizontal swipe pager in which each page is half the pager's width and the current page is
 * centred. Added widgets are wrapped in page Groups inside an inner container, and paging works by
 * moving that container's left offset. Drag events shift the offset directly, touch end snaps to a
 * page, and Animate tweens to it and raises OnCurrentPageChanged. currentPage and lastDelta carry
 * state between these handlers.
 */
using UnityEngine;
using RenreTo.GUI;
using RenreTo.Gestures;

public class CircularPager : Group {

	protected Group container;
	protected int currentPage;

	/// <summary>
	/// Horizontal delta of the most recent drag step; zero on touch end means no drag happened, so
	/// the page is kept.
	/// </summary>
	private float lastDelta;
	
	public event CurrentPageChangedHandler OnCurrentPageChanged;
	
	public CircularPager(string name) : base(name) {
		container = new Group("Container");
		container.SetAllMeasuresAbsolute(true);
		container.SetTopAnchor(true);
		container.SetBottomAnchor(true);
		SetWidth(0);
		base.Add(container);
		currentPage = 0;
		
		InstallEvents();
	}
	
	public int CurrentPage {
		get { return currentPage; }
		// The value is not clamped to the page count; Animate raises the change event only when
		// the page actually differs.
		set {
			int oldPage = currentPage;
			currentPage = value;
			Animate(oldPage);
		}
	}
	

	public override W Get<W> (string name) {
		return container.Get<W>(name);
	}
	
	public override void Add (Widget widget) {
		AddPage(widget);
	}

	public override bool Remove(Widget widget) {
		return container.Remove(widget);
	}
	
	public override void RemoveAll() {
		container.RemoveAll();
		base.Invalidate();
	}

	public override void Destroy() {
		base.Destroy();
		container.Destroy();
	}

	public virtual void AddPage(Widget widget) {
		// The name uses the child count before adding, giving Page0, Page1 and so on.
		Group group = new Group("Page" + container.GetChildCount());
		group.SetAllMeasuresAbsolute(true);
		group.SetBottomAnchor(true);
		group.SetTopAnchor(true);
		group.Add(widget);
		container.Add(group);
		base.Invalidate();
	}
	
	public override void InternalInvalidate() {
		base.InternalInvalidate();
		
		// Layout is skipped while container is still unassigned.
		if (container == null) {
			return;
		}
		
		float left = 0;
		float width = GetRect().width/2;
		
		foreach(string name in container.GetChildNames()) {
			Group group = container.Get<Group>(name);
			group.SetAllMeasuresAbsolute(true);
			group.SetLeftOffset(left);
			group.SetWidth(width);
			left += width;
		}

		// Example: pager width 800 gives page width 400; for page 2 the left offset is -800 + 200
		// = -600, so that page's 800..1200 span shows at 200..600, centred.
		container.SetLeftOffset(-width*currentPage + width/2);
		container.SetWidth(container.GetChildCount() * width);
	}
	
	private void InstallEvents() {
		OnTouchBegan += HandleOnTouchBegan;
		OnDrag += HandleOnDrag;
		OnTouchEnded += HandleOnTouchEnded;
	}

	private void HandleOnTouchBegan(TouchBeganEvent e) {
		// Cancels any running snap animation so the drag starts from the container's current
		// offset.
		container.SetWidgetAnimation(null);
	}

	private void HandleOnDrag(DragEvent e) {
		lastDelta = e.Touch.DeltaPosition.x;
		container.SetLeftOffset(container.GetLeftOffset() + lastDelta);
	}
	
	private void HandleOnTouchEnded (TouchEndedEvent e) {
		if (container.GetChildCount() == 0) {
			return;	
		}
		
		float width = GetRect().width/2;
		
		int oldPage = currentPage;
		if (lastDelta != 0) {
			// Inverts the centring formula to find the nearest page. With width 400 and offset
			// -450: (-450 - 200) / -400 = 1.625, which rounds to 2 and is then clamped to a valid
			// index.
			int tmpPage = Mathf.Clamp(Mathf.RoundToInt( (container.GetLeftOffset() - width/2) /-width), 0, container.GetChildCount()-1);
			
			// If the drag did not reach another page but its last step moved more than 10 pixels,
			// go one page against the drag sign; a rightward delta goes back a page.
			if (tmpPage == currentPage && Mathf.Abs(lastDelta)>10) {
				currentPage = Mathf.RoundToInt(Mathf.Clamp(currentPage - Mathf.Sign(lastDelta), 0, container.GetChildCount()-1));
			} else {
				currentPage = tmpPage;
			}
			
		}
		
		lastDelta = 0;
		
		Animate(oldPage);        
	}

	private void Animate(int oldPage) {
		float width = GetRect().width/2;
		
		// Measures are switched to absolute before copying, so the tween interpolates pixel
		// offsets.
		container.GetOffsets().SetAllMeasuresAbsolute(true);

		Widget.Offsets newOffsets = new Widget.Offsets(container.GetOffsets());
		newOffsets.Left = new Widget.Measure(-width*currentPage + width/2);

		var animation = new OffsetsAnimation(container.GetOffsets(), newOffsets, 0.25f);
		container.SetWidgetAnimation(animation);

		if (OnCurrentPageChanged != null && oldPage != currentPage) {
			OnCurrentPageChanged(new CurrentPageChangedEvent(this, oldPage, currentPage));
		}
	}
}
