/*
 * Shows ListItem children as a vertically stacked, scrollable list whose inserts, deletes and
 * up/down moves are animated over several frames instead of applied at once. Insert and RemoveItem
 * queue items in insertedItems and deletedItems and start an interpolator only for the head of
 * each queue. DrawWidget advances every running interpolator on each draw: inserted items join the
 * children when their grow animation starts, deleted items leave when their shrink animation ends,
 * and each finished animation raises its event and starts the next queued entry. MoveUp and
 * MoveDown slide two neighbours past each other and swap their childrenNames entries when the
 * slide ends, while item drags scroll the view and lifting the finger starts a damped glide.
 */
using System;
using UnityEngine;
using RenreTo;
using RenreTo.Gestures;
using RenreTo.GUI;

using System.Collections.Generic;

public class List : RenreTo.GUI.ScrollView
{
    /// <summary>
    /// Raised from DrawWidget after the shrink animation ends, just before the item is taken out of
    /// the children.
    /// </summary>
    public delegate void ItemDeletedHandler(List list, ListItem item);
    /// <summary>
    /// Raised at once with the last index by AddItem, but only after the grow animation ends for
    /// items passed to Insert.
    /// </summary>
    public delegate void ItemInsertedHandler(List list, ListItem item, int index);
    /// <summary>
    /// Raised when a move starts, with the selected item's current index and the index it is moving
    /// to, before childrenNames is reordered.
    /// </summary>
    public delegate void ItemPositionChangedHandler(List list, int oldIndex, int newIndex);

    /// <summary>
    /// Backs OnItemSelected and is raised from SetSelectedItem and OnSelectedChanged.
    /// </summary>
    protected ItemSelectedHandler ToggleSelectedInvoker;
    private ItemDeletedHandler ItemDeletedHandlerInvoker;
    private ItemInsertedHandler ItemInsertedHandlerInvoker;
    private ItemPositionChangedHandler ItemPositionChangedHandlerInvoker;

    /// <summary>
    /// Only SetSelectedItem and OnSelectedChanged set this; removal paths clear it when the removed
    /// item is the one held.
    /// </summary>
    private ListItem selectedItem;
    /// <summary>
    /// Slides the item at selectedIndex during a move; MoveUp and MoveDown refuse to start while
    /// this or nonSelectedItemInterpolator is running.
    /// </summary>
    private LinearInterpolator selectedItemInterpolator;
    /// <summary>
    /// Slides the neighbour at nonSelectedIndex; when it finishes, DrawWidget swaps the two names
    /// and the move is complete.
    /// </summary>
    private LinearInterpolator nonSelectedItemInterpolator;
    /// <summary>
    /// Drives the shrink and fade of deletedItems[0]; null when no deletion is running.
    /// </summary>
    private LinearInterpolator deleteInterpolator;
    /// <summary>
    /// Drives the grow and fade-in of insertedItems[0]; null when no insertion is running.
    /// </summary>
    private LinearInterpolator newInterpolator;

    /// <summary>
    /// Gives the glide after a drag; DrawWidget subtracts its value from the scroll position each
    /// frame.
    /// </summary>
    private LinearInterpolator dampInterpolator;

    /// <summary>
    /// Pending inserts in call order; only entry 0 is animated, and later entries wait for
    /// DrawWidget to start them.
    /// </summary>
    private List<ItemAtPosition> insertedItems = new List<ItemAtPosition>();
    /// <summary>
    /// Pending deletions in call order; the items stay children until their turn finishes
    /// animating.
    /// </summary>
    private List<ListItem> deletedItems = new List<ListItem>();

    /// <summary>
    /// delta.y holds the last drag step and seeds the glide; it is reset when a new touch begins.
    /// </summary>
    private Vector2 delta = Vector2.zero;

    /// <summary>
    /// Besides the selection, this holds the index of the item being animated during an insert,
    /// delete or move, so those animations overwrite it.
    /// </summary>
    private int selectedIndex = -1; // -1 para nenhum item
    /// <summary>
    /// Holds the neighbour being swapped in a move; inserts and deletes also set it to
    /// selectedIndex + 1.
    /// </summary>
    private int nonSelectedIndex = -1; //Usado no movimento up/down

    public List(string name) : base(name, new Rect(0, 0, 0, 0), false, false)
    {
        this.adjustViewRectAutomatically = true;

        this.Initialize(null);
    }

    public List(string name, Rect viewRect) : base(name, viewRect, false, false)
    {
        this.adjustViewRectAutomatically = true;

        this.Initialize(null);
    }

    /// <summary>
    /// Items are subscribed and added in order, but the given viewRect is not passed to the base,
    /// which gets an empty rect.
    /// </summary>
    public List(string name, List<ListItem> items, Rect viewRect) : base(name, new Rect(0, 0, 0, 0), false, false)
    {
        this.adjustViewRectAutomatically = true;

        this.Initialize(items);
    }

    /// <summary>
    /// Builds a new list from the children each time it is read, so changing the returned list does
    /// not change this one.
    /// </summary>
    public List<Widget> Items
    {
        get { return new List<Widget>(this.GetChildren()); }
    }

    public event ItemDeletedHandler OnItemDeleted
    {
        add { this.ItemDeletedHandlerInvoker += value; }
        remove { this.ItemDeletedHandlerInvoker -= value; }
    }

    public event ItemInsertedHandler OnItemInserted
    {
        add { this.ItemInsertedHandlerInvoker += value; }
        remove { this.ItemInsertedHandlerInvoker -= value; }
    }

    public event ItemPositionChangedHandler OnItemPositionChanged
    {
        add { this.ItemPositionChangedHandlerInvoker += value; }
        remove { this.ItemPositionChangedHandlerInvoker -= value; }
    }

    public event ItemSelectedHandler OnItemSelected
    {
        add { this.ToggleSelectedInvoker += value; }
        remove { this.ToggleSelectedInvoker -= value; }
    }

    /// <summary>
    /// A null list does nothing; otherwise each item gets the drag, touch and selection handlers
    /// and is added without animation or events.
    /// </summary>
    protected void Initialize(List<ListItem> items)
    {
        if (items == null)
        {
            return;
        }

        for (int i = 0; i < items.Count; i++)
        {
            items[i].OnDrag += this.OnItemDragMethod;
            items[i].OnTouchBegan += this.OnItemTouchBeganMethod;
            items[i].OnTouchEnded += this.OnItemTouchEndedMethod;
            items[i].OnToggleSelected += this.OnSelectedChanged;

            // Stacks items by index times that item's own height, so 52-high items land at 0, 52,
            // 104; InternalInvalidate later recomputes offsets from the actual heights.
            items[i].SetTopOffset(i * items[i].GetHeight().Value);

            base.Add(items[i]);
        }
    }

    /// <summary>
    /// Looks the item up by its name, so the result is its position in childrenNames, which is also
    /// its drawing order; -1 when absent.
    /// </summary>
    public int GetItemIndex(ListItem item)
    {
        if (this.childrenNames.Contains(item.GetName()))
        {
            return this.childrenNames.IndexOf(item.GetName());
        }

        return -1;
    }

    /// <summary>
    /// Returns null for any negative index, including the -1 that a finished deletion leaves.
    /// </summary>
    public ListItem GetSelectedItem()
    {
        if (this.selectedIndex >= 0)
            return (ListItem)this.children[this.childrenNames[this.selectedIndex]];

        return null;
    }

    /// <summary>
    /// An out-of-range index is ignored without raising anything.
    /// </summary>
    public void SetSelectedItem(int index)
    {
        if (index >= 0 && index < this.childrenNames.Count)
        {
            this.selectedIndex = index;

            if (this.selectedItem != null)
            {
                // Setting Selected only calls the item's SelectionChange, not its toggle event, so
                // this does not re-enter OnSelectedChanged.
                this.selectedItem.Selected = false;
            }

            this.selectedItem = this.children[this.childrenNames[index]] as ListItem;
            
            if (this.selectedItem != null)
            {
                this.selectedItem.Selected = true;
            }

            // The event is raised even when the new item is already selected.
            if (ToggleSelectedInvoker != null)
            {
                ToggleSelectedInvoker(this.selectedItem);
            }
        }
    }

    /// <summary>
    /// Widgets that are not ListItem are ignored without error.
    /// </summary>
    public override void Add(Widget widget)
    {
        if (widget == null || !(widget is ListItem))
        {
            return;
        }

        this.AddItem(widget as ListItem);
    }

    public void AddItem(ListItem item)
    {
        // The first item added to an empty list becomes selected.
        AddItem(item, this.children.Count == 0);
    }

    public void AddItem(ListItem item, bool selected)
    {
        // An item that is already a child is ignored, so its handlers are not attached twice.
        if (this.children.ContainsValue(item))
        {
            return;
        }

        item.OnDrag += this.OnItemDragMethod;
        item.OnToggleSelected += this.OnSelectedChanged;
        item.OnTouchBegan += this.OnItemTouchBeganMethod;
        item.OnTouchEnded += this.OnItemTouchEndedMethod;

        base.Add(item);

        if (selected)
        {
            item.Selected = true;
        }

        // An item that arrives already selected also moves selectedIndex, even when selected was
        // false.
        if (item.Selected)
        {
            this.selectedIndex = this.childrenNames.IndexOf(item.GetName());
        }

        // The new item is last in childrenNames, so Count - 1 is its index.
        if (ItemInsertedHandlerInvoker != null)
        {
            ItemInsertedHandlerInvoker(this, item, this.childrenNames.Count - 1);
        }
    }

    /// <summary>
    /// Widgets that are not ListItem return false and nothing is removed.
    /// </summary>
    public override bool Remove(Widget widget)
    {
        if (widget == null || !(widget is ListItem))
        {
            return false;
        }

        return this.RemoveItem(widget as ListItem);
    }

    public override bool Remove(String name)
    {
        return RemoveItem(name);
    }

    /// <summary>
    /// Drops every child at once, with no animation and no OnItemDeleted events, and cancels all
    /// pending inserts, deletes and moves.
    /// </summary>
    public override void RemoveAll()
    {
        this.selectedItem = null;

        foreach (string childName in GetChildNames())
        {
            this.RemoveItemInternal(childName);
        }

        this.insertedItems.Clear();
        this.deletedItems.Clear();

        this.newInterpolator = null;
        this.deleteInterpolator = null;
        this.selectedItemInterpolator = null;
        this.nonSelectedItemInterpolator = null;
    }

    /// <summary>
    /// Returns false for unknown names and for items already queued for deletion; otherwise it goes
    /// through the animated RemoveItem.
    /// </summary>
    public bool RemoveItem(string itemName)
    {
        if (!this.childrenNames.Contains(itemName) || ((this.children.ContainsKey(itemName)) &&
            this.deletedItems.Contains((ListItem)this.children[itemName])))
        {
            return false;
        }

        return RemoveItem((ListItem)this.children[itemName]);
    }

    /// <summary>
    /// Returns true once the item is queued; the item stays a child until DrawWidget finishes its
    /// shrink animation.
    /// </summary>
    public bool RemoveItem(ListItem item)
    {
        if (!this.children.ContainsValue(item) || this.deletedItems.Contains(item))
        {
            return false;
        }

        this.deletedItems.Add(item);

        if ((this.selectedItem != null) && this.selectedItem.Equals(item))
        {
            this.selectedItem = null;
        }

        // Another deletion is already animating, so DrawWidget starts this one when the earlier
        // ones finish.
        if (this.deletedItems.Count > 1)
        {
            return true;
        }

        //Interpolator de deleção
        item.OnDrag -= this.OnItemDragMethod;
        item.OnToggleSelected -= this.OnSelectedChanged;
        item.OnTouchBegan -= this.OnItemTouchBeganMethod;
        item.OnTouchEnded -= this.OnItemTouchEndedMethod;

        // selectedIndex now points at the item being removed, because DrawWidget reads it to find
        // the item to shrink.
        this.selectedIndex = this.childrenNames.IndexOf(item.GetName());
        this.nonSelectedIndex = this.selectedIndex + 1;

        // Animates from 0 to the item's height with duration argument 0.15f; DrawWidget turns the
        // value into a shrinking scale.
        this.deleteInterpolator = new LinearInterpolator(0, item.GetHeight().Value, 0.15f);

        return true;
    }

    /// <summary>
    /// Removes at once without animation or events and clears both indices; RemoveAll uses it for
    /// every child.
    /// </summary>
    private bool RemoveItemInternal(string name)
    {
        ListItem item = base.Get<ListItem>(name);

        if (item == null)
        {
            return false;
        }

        item.OnDrag -= this.OnItemDragMethod;
        item.OnToggleSelected -= this.OnSelectedChanged;
        item.OnTouchBegan -= this.OnItemTouchBeganMethod;
        item.OnTouchEnded -= this.OnItemTouchEndedMethod;

        if ((this.selectedItem != null) && this.selectedItem.Equals(item))
        {
            this.selectedItem = null;
        }


        base.Remove(item);
        this.selectedIndex = -1;
        this.nonSelectedIndex = -1;

        return true;
    }

    /// <summary>
    /// The selected item leaves through the animated path, so it disappears only after its shrink
    /// animation.
    /// </summary>
    public bool RemoveSelected()
    {
        if (this.selectedIndex >= 0 && this.selectedIndex < this.childrenNames.Count)
        {
            return RemoveItem((ListItem)this.children[this.childrenNames[this.selectedIndex]]);
        }

        return false;
    }

    /// <summary>
    /// Lays items out top to bottom in childrenNames order with the same anchors and left offset 0;
    /// heights 52, 52 and 50 give offsets 0, 52 and 104.
    /// </summary>
    public override void InternalInvalidate()
    {
        float position = 0;

        for (int i = 0; i < this.GetChildCount(); i++)
        {
            ListItem item = (ListItem)this.children[this.childrenNames[i]];
            item.SetAnchors(new Widget.Anchors(true, true, false, false));
            item.SetLeftOffset(0);
            item.SetTopOffset(position);
            position += item.GetHeight().Value;

		}

        base.InternalInvalidate();
    }

    /// <summary>
    /// Does nothing while a move is running, when nothing is selected, or when the selection is
    /// already the top item.
    /// </summary>
    public void MoveUp()
    {
        if (this.selectedItemInterpolator == null && this.nonSelectedItemInterpolator == null &&
            this.selectedIndex > 0 && this.selectedIndex < this.GetChildCount())
        {
            this.nonSelectedIndex = this.selectedIndex - 1;
            ListItem up = (ListItem)this.children[this.childrenNames[this.nonSelectedIndex]];
            ListItem down = (ListItem)this.children[this.childrenNames[this.selectedIndex]];
            // The upper item moves down by the selected item's height and the selected one moves
            // up by the upper's height; with both 52 high at 0 and 52, they end at 52 and 0.
            this.nonSelectedItemInterpolator = new LinearInterpolator(up.GetTopOffset(), up.GetTopOffset() + down.GetHeight().Value, 0.15f);
            this.selectedItemInterpolator = new LinearInterpolator(down.GetTopOffset(), down.GetTopOffset() - up.GetHeight().Value, 0.15f);

            if (ItemPositionChangedHandlerInvoker != null)
            {
                ItemPositionChangedHandlerInvoker(this, this.selectedIndex, this.nonSelectedIndex);
            }
        }
    }

    /// <summary>
    /// Here up names the item below the selection; the selection moves down by its height and that
    /// item moves up by the selection's height.
    /// </summary>
    public void MoveDown()
    {
        if (this.selectedItemInterpolator == null && this.nonSelectedItemInterpolator == null &&
            this.selectedIndex < this.childrenNames.Count - 1 && this.selectedIndex >= 0)
        {
            this.nonSelectedIndex = this.selectedIndex + 1;
            ListItem up = (ListItem)this.children[this.childrenNames[this.nonSelectedIndex]];
            ListItem down = (ListItem)this.children[this.childrenNames[this.selectedIndex]];
            this.selectedItemInterpolator = new LinearInterpolator(down.GetTopOffset(), down.GetTopOffset() + up.GetHeight().Value, 0.15f);
            this.nonSelectedItemInterpolator = new LinearInterpolator(up.GetTopOffset(), up.GetTopOffset() - down.GetHeight().Value, 0.15f);

            if (ItemPositionChangedHandlerInvoker != null)
            {
                ItemPositionChangedHandlerInvoker(this, this.selectedIndex, this.nonSelectedIndex);
            }
        }
    }

    /// <summary>
    /// Widgets that are not ListItem are ignored.
    /// </summary>
    public override void Insert(int index, Widget widget)
    {
        if (widget == null || !(widget is ListItem))
        {
            return;
        }

        ListItem item = widget as ListItem;

        if (item == null)
        {
            return;
        }

        Insert(index, item);
    }

    public void Insert(int index, ListItem item)
    {
        // An empty list takes the item straight away and selects it; the ContainsValue check below
        // then skips the animated path.
        if (this.GetChildCount() == 0)
        {
            this.AddItem(item);
        }

        // The index may equal the child count, which appends; it is checked against the count at
        // call time, not when a queued entry is finally inserted.
        if (index >= 0 && index <= GetChildCount() && !this.children.ContainsValue(item))
        {

            insertedItems.Add(new ItemAtPosition(index, item));
            item.SetTopOffset(index * item.GetHeight().Value);

            // Starts invisible at zero scale so the grow animation can bring it in.
            item.SetScale(0);
            item.SetAlphaRecursivelly(0);

            item.OnDrag += this.OnItemDragMethod;
            item.OnTouchBegan += this.OnItemTouchBeganMethod;
            item.OnTouchEnded += this.OnItemTouchEndedMethod;
            item.OnToggleSelected += this.OnSelectedChanged;

            //Interpolator de inserção
            if (insertedItems.Count > 1)
            {
                // An insert is already animating, so this item is added to the children later by
                // DrawWidget.
                return;
            }

            // The new item becomes selected and selectedIndex points at it, because DrawWidget
            // reads selectedIndex to find the item to grow.
            base.Insert(index, item);
            item.Selected = true;
            this.selectedIndex = index;
            this.nonSelectedIndex = this.selectedIndex + 1;

            this.newInterpolator = new LinearInterpolator(0, item.GetHeight().Value, 0.15f);
        }
    }

    /// <summary>
    /// Compares each pending entry's item with Equals and returns true on the first match.
    /// </summary>
    protected bool InsertedItemsContains(ListItem item)
    {
        for (int i = 0; i < this.insertedItems.Count; i++)
        {
            if (this.insertedItems[i].Item.Equals(item))
            {
                return true;
            }
        }

        return false;
    }

    //Interpola adições e remoções
    protected override void DrawWidget()
    {
        //O array childrenNames determinar a ordem dos objetos na memória e fazer a iteração na ordem
        //do array. Desta forma fica fácil implementar a troca das posições.
        if (this.newInterpolator != null)
        {
            // Scale and alpha follow the interpolated value divided by RightValue, and the view
            // rect is recomputed each frame so the scroll area grows with the item.
            if (!this.newInterpolator.HasFinished())
            {
                float value = this.newInterpolator.Interpolate() / this.newInterpolator.RightValue;
                ListItem newItem = (ListItem)this.children[this.childrenNames[this.selectedIndex]];
                newItem.SetScale(value);
                newItem.SetAlphaRecursivelly(value);

                this.viewRect = this.RecalculateViewRect();
                this.Invalidate();
            }
            else
            {
                this.viewRect = this.RecalculateViewRect();
                this.Invalidate();

                if (this.ItemInsertedHandlerInvoker != null)
                {
                    // The event carries the index the item was asked for, taken from its queue
                    // entry.
                    ItemInsertedHandlerInvoker(this, this.insertedItems[0].Item, this.insertedItems[0].Index);
                }

                this.insertedItems.RemoveAt(0);

                if (this.insertedItems.Count > 0)
                {
                    // The next queued item joins the children only now, at its stored index, and
                    // its own grow animation starts.
                    base.Insert(insertedItems[0].Index, insertedItems[0].Item);
                    this.selectedIndex = this.insertedItems[0].Index;
                    this.nonSelectedIndex = this.selectedIndex + 1;
                    this.newInterpolator = new LinearInterpolator(0, this.insertedItems[0].Item.GetHeight().Value, 0.15f);
                }
                else
                {
                    this.newInterpolator = null;
                }
            }
        }

        if (this.deleteInterpolator != null)
        {
            if (!this.deleteInterpolator.HasFinished())
            {
                // One minus the normalised value makes the item shrink and fade from full size to
                // nothing.
                float value = 1.0f - this.deleteInterpolator.Interpolate() / this.deleteInterpolator.RightValue;
                ListItem itemToDelete = (ListItem)this.children[this.childrenNames[this.selectedIndex]];
                itemToDelete.SetScale(value);
                itemToDelete.SetAlphaRecursivelly(value);

                this.viewRect = this.RecalculateViewRect();
                this.Invalidate();
            }
            else
            {
			// Listeners are told before the item leaves the children, so it is still present while
			// the event runs.
			if (this.ItemDeletedHandlerInvoker != null)
			{
				ItemDeletedHandlerInvoker(this, this.deletedItems[0]);
			}

			base.Remove(this.deletedItems[0]);
                this.deletedItems.RemoveAt(0);

                // The next queued item's index is looked up by name, because the removal above can
                // shift indices.
                if (this.deletedItems.Count > 0)
                {
                    this.selectedIndex = this.childrenNames.IndexOf(this.deletedItems[0].GetName());
                    this.nonSelectedIndex = this.selectedIndex + 1;
                    this.deleteInterpolator = new LinearInterpolator(0, this.deletedItems[0].GetHeight().Value, 0.15f);
                }
                else
                {
                    // With the queue empty, the index is cleared, so no selection remains after a
                    // deletion.
                    this.deleteInterpolator = null;
                    this.selectedIndex = -1;
                }

            }
        }

        if (selectedItemInterpolator != null)
        {
            if (!selectedItemInterpolator.HasFinished())
            {
                ListItem selectedItem = (ListItem)this.children[this.childrenNames[this.selectedIndex]];
                selectedItem.SetTopOffset(selectedItemInterpolator.Interpolate());

                // Keeps the moving item visible: if its bottom passes the view's bottom, the view
                // scrolls so the bottoms line up; with view height 200, top 240 and height 52,
                // scroll becomes 92.
                if (this.GetHeight().Value < selectedItem.GetTopOffset() + selectedItem.GetHeight().Value - scrollPosition.y)
                {
                    scrollPosition.y = selectedItem.GetTopOffset() + selectedItem.GetHeight().Value - this.GetHeight().Value;
                }
                else if (selectedItem.GetTopOffset() < scrollPosition.y)
                {
                    // If its top rises above the visible area, the view scrolls so the item's top
                    // is at the top edge.
                    scrollPosition.y = selectedItem.GetTopOffset();
                }

            }
            else
            {
                this.selectedItemInterpolator = null;
            }
        }

        if (this.nonSelectedItemInterpolator != null)
        {
            if (!this.nonSelectedItemInterpolator.HasFinished())
            {
                this.children[this.childrenNames[this.nonSelectedIndex]].SetTopOffset(this.nonSelectedItemInterpolator.Interpolate());
            }
            else
            {
                // The slide is over, so the two names are swapped in childrenNames to match the
                // new positions and selectedIndex follows the moved item.
                string temp = this.childrenNames[this.nonSelectedIndex];
                this.childrenNames[this.nonSelectedIndex] = this.childrenNames[this.selectedIndex];
                this.childrenNames[this.selectedIndex] = temp;

                this.selectedIndex = this.nonSelectedIndex;

                this.nonSelectedItemInterpolator = null;
            }
        }

        if (this.dampInterpolator != null)
        {
            if (dampInterpolator.HasFinished())
            {
                this.dampInterpolator = null;
            }
            else
            {
                // Subtracting the damped step keeps the view moving in the direction of the last
                // drag while the step falls toward zero.
                this.scrollPosition.y -= dampInterpolator.Interpolate();
            }
        }

        // The base draws only after all animation state for this frame has been updated.
        base.DrawWidget();
    }

    /// <summary>
    /// The drag goes to the parent first, then scrolls this list by the touch delta, so the content
    /// follows the finger.
    /// </summary>
    private void OnItemDragMethod(DragEvent e)
    {
        if (this.parent != null)
        {
            this.parent.PerformDrag(e);
        }

        // delta.y keeps only the latest step, while delta.x adds up the y steps.
        delta.y = e.Touch.DeltaPosition.y;
        delta.x += e.Touch.DeltaPosition.y;
        scrollPosition -= e.Touch.DeltaPosition;
    }

    /// <summary>
    /// Called when an item raises its toggle event, for example from ListItem.OnClicked; the
    /// previous item is deselected before the new one is recorded.
    /// </summary>
    protected void OnSelectedChanged(ListItem item)
    {
        if (this.selectedItem != null)
        {
            this.selectedItem.Selected = false;
        }

        this.selectedItem = item;
        // The index is found by name, so it matches the item's position in childrenNames.
        this.selectedIndex = childrenNames.IndexOf(item.GetName());

        if (ToggleSelectedInvoker != null)
        {
            ToggleSelectedInvoker(item);
        }
    }

    /// <summary>
    /// Clearing delta here makes the coming glide depend only on drags from this touch.
    /// </summary>
    private void OnItemTouchBeganMethod(TouchBeganEvent e)
    {
        if (this.parent != null)
        {
            this.parent.PerformTouchBegan(e);
        }

        this.delta = Vector2.zero;
    }

    /// <summary>
    /// Touch end reaches the parent first; the glide starts only if the last drag step moved
    /// vertically.
    /// </summary>
    private void OnItemTouchEndedMethod(TouchEndedEvent e)
    {
        if (this.parent != null)
        {
            this.parent.PerformTouchEnded(e);
        }

        if (Mathf.Abs(delta.y) > 0)
        {
            // Duration is 0.025 times the step size, clamped to 0.5 through 1.5: a step of 40
            // gives 1.0, 10 gives 0.5 and 100 gives 1.5.
            this.dampInterpolator = new LinearInterpolator(delta.y, 0, Mathf.Clamp(Mathf.Abs(delta.y * 0.025f), 0.5f, 1.5f));
        }
    }

    /// <summary>
    /// Pairs a pending item with the index it was asked to be inserted at.
    /// </summary>
    private class ItemAtPosition
    {
        public ItemAtPosition(int index, ListItem item)
        {
            Index = index;
            Item = item;
        }

        public int Index { get; private set; }

        public ListItem Item { get; private set; }

    }

}
