using System;

/// <summary>
/// A layer was chosen in the layers panel: 0 is the car (base) layer, 1..6 the vinyl layers.
/// </summary>
public class LayerSelectedEvent {
	public int LayerIndex { get; private set; }

	public LayerSelectedEvent(int layerIndex) {
		LayerIndex = layerIndex;
	}
}

/// <summary>
/// The vinyl of a layer (1..6) changed; a null item removes it.
/// </summary>
public class UpdateVinylEvent {
	public int LayerIndex { get; private set; }
	public Item Item { get; private set; }

	public UpdateVinylEvent(int layerIndex, Item item) {
		LayerIndex = layerIndex;
		Item = item;
	}
}
