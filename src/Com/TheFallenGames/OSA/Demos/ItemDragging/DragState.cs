namespace Com.TheFallenGames.OSA.Demos.ItemDragging
{
	/// <summary>
	/// Just some flags that indicate the state of the drag operation as we go on
	/// </summary>
	enum DragState
	{
		/// <summary>
		/// NONE is declared first, so it is zero and is the value a fresh field holds.
		/// </summary>
		NONE,
		PREPARING_FOR_DRAG,
		DRAGGING
	}
}
