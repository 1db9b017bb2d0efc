/// <summary>Handler of the selection of a ListItem (List.OnItemSelected).</summary>
public delegate void ItemSelectedHandler(ListItem item);
