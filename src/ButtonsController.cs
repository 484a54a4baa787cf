/*
 * Keeps a row of up to seven inventory items, restores it on start from a saved '|'-separated
 * string, and writes it back when items are added (outside loading), removed or renamed. Items are
 * spawned from a prefab at the right edge of the view and glide each physics step toward their
 * slot, filling leftward. Selection is held as an index, a console index and a cached item, and
 * Select(string) toggles or clears it while driving the cursor, the item graphic and a highlight.
 * Clicks on an item call Select, and a finished removal animation calls RemoveDone, which compacts
 * the array and shifts the selection indices so they still name the same item.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using System;

public class ButtonsController : MonoBehaviour
{
	#region Constants 

	/// <summary>
	/// Capacity of the items array. AddItem refuses more than this, and RemoveDone uses it as its
	/// not-found marker because no valid index reaches it.
	/// </summary>
	static int MAX_ITEMS = 7;

	/// <summary>
	/// Slot width and gap in this object's local units. They are not const because Start lowers
	/// them for the phone layout. Slot i sits at xMax - W/2 - S/2 - i*(W+S), so with 0.64 and 0.16,
	/// slot 0 is 0.4 left of the edge and slot 1 is 1.2 left of it.
	/// </summary>
	static float ITEM_WIDTH = 0.64f;
	static float ITEM_SPACING = 0.16f;
	
	/// <summary>
	/// Depth given to newly spawned items. It stays at the default zero except on the phone layout.
	/// </summary>
	static private float POSITION_Z_OFFSET;

    /// <summary>
    /// Items whose names start with this prefix are skipped by console stepping, and a lone such
    /// item counts as nothing to step to.
    /// </summary>
    private const string TIME_MACHINE_ON_NAME = "inv_time_machine";

    /// <summary>
    /// SHOWN_ALPHA is the graphic's alpha when an item is not held. HIDDEN_ALPHA dims the graphic
    /// while the item is carried under the cursor, and it is also the alpha the highlight is shown
    /// at.
    /// </summary>
    private const float SHOWN_ALPHA = 1.0f;
    private const float HIDDEN_ALPHA = 0.5f;

    #endregion


    #region Public Properties

    public int NumberOfItems
    {
        get
        {
            return numItems;
        }
    }

    #endregion


    #region Public Members

    public GameObject inventoryPrefab;
    public GameObject itemSelectedHighlight;

    #endregion


    #region Non-Public Members

    /// <summary>
    /// Count of filled slots. items[0..numItems-1] hold items and the remaining slots are null.
    /// </summary>
    int numItems = 0;
	InventoryItem[] items = new InventoryItem[MAX_ITEMS];

    /// <summary>
    /// Index of the selected item, or -1. consoleSelectedItemIndex is set and cleared with it and
    /// is also where console stepping starts from.
    /// </summary>
    int selectedItemIndex = -1;
    int consoleSelectedItemIndex = -1;

    GameObject selectedHighlight;
    
    #endregion

    /// <summary>
    /// One-shot flag. Select reads it and immediately resets it to true, so setting it false only
    /// keeps the next Select from putting the item under the cursor.
    /// </summary>
    bool showInCursor = true;

    /// <summary>
    /// Cached selected item. Console stepping and GetSelectedItemGraphics read it.
    /// </summary>
    InventoryItem selectedItem;
	
	
	// Use this for initialization
	protected void Start()
	{
		// Check for phone specific layout changes
		if( Game.LAYOUT == LayoutType.PHONE) 
		{
			// These are statics, so the smaller phone slots and the forward depth apply to every
			// instance.
			ITEM_WIDTH = 0.48f;
			ITEM_SPACING = 0.15f;
			POSITION_Z_OFFSET = -1.2f;
		}
	
		// Preload inventory items.
		string[] inventoryItems = PersistentData.GetString( PersistentData.INVENTORY_ITEMS ).Split( new char[] { '|' } );
		
		// The saved string ends with '|', so Split yields an empty last entry, which is skipped.
		// Passing isLoading keeps AddItem from saving while the list is being rebuilt.
		foreach( string itemName in inventoryItems )
		{
			if( itemName != string.Empty )
			{
				AddItem( itemName, true );
			}
		}
		
        if (ConsoleController.Instance)
        {
            ConsoleController.Instance.InventoryController = this;
        }
	}		

	
	protected virtual void FixedUpdate()
	{
		// xMax is half the visible width converted into this object's local units, which is the
		// right screen edge.
		float xMax = Camera.main.orthographicSize * Camera.main.aspect / transform.localScale.x;
		
		for( int i=0; i<numItems; i++ )
		{
			InventoryItem item = items[i];
			
			// Each step moves an item 10% of the remaining way to its slot. This gives an easing
			// slide whenever a removal shifts an item to a lower index.
			item.transform.localPosition = item.transform.localPosition * 0.9F + ( new Vector3( xMax -ITEM_WIDTH/2 -ITEM_SPACING/2 - i*(ITEM_WIDTH+ITEM_SPACING), item.transform.localPosition.y, item.transform.localPosition.z )  ) * 0.1F;
		}
	}


	protected void OnDestroy()
	{
		inventoryPrefab = null;
		items = null;
	}


	/// <summary>
	/// Joins the names of items that are not dying as "a|b|". Every name is followed by '|', which
	/// is the format Start splits.
	/// </summary>
	void SaveState()
	{
		string itemNames = string.Empty;

		for( int i=0; i<numItems; i++ )
		{
			if( !this.items[i].IsDying() )
			{
				itemNames = itemNames + this.items[i].name + "|";
			}
		}

		PersistentData.SetString( PersistentData.INVENTORY_ITEMS, itemNames );
	}


    #region Console selcetion functions

    /// <summary>
    /// Returns false when there is nothing to step to: an empty row, a single item that is already
    /// selected, or a single time machine item.
    /// </summary>
    private bool CanSelectInventoryItems()
    {
        if (NumberOfItems == 0 || (selectedItem && NumberOfItems == 1) || (NumberOfItems == 1 && GetName(0).StartsWith(TIME_MACHINE_ON_NAME)))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Wraps forward. From -1 it gives 0, the first item.
    /// </summary>
    private int GetNextItemIndex()
    {
        return (consoleSelectedItemIndex + 1) % NumberOfItems;
    }

    /// <summary>
    /// C# % keeps the sign of the dividend, so -1 % n is -1. Any negative result is turned into
    /// n-1, wrapping to the last item.
    /// </summary>
    private int GetPrevItemIndex()
    {
        int index = (consoleSelectedItemIndex - 1) % NumberOfItems;

        if (index < 0)
        {
            index = NumberOfItems - 1;
        }

        return index;
    }

    /// <summary>
    /// Returns the transform of the first Renderer among the selected item's children. It returns
    /// null when nothing is selected or no renderer is found.
    /// </summary>
    public Transform GetSelectedItemGraphics()
    {
        if (selectedItem)
        {
            Renderer itemRenderer = selectedItem.GetComponentInChildren<Renderer>();

            if (itemRenderer)
            {
                return itemRenderer.transform;
            }
        }

        return null;
    }

    /// <summary>
    /// Steps the console selection forward, skipping a time machine item once, and selects the
    /// result. With exactly two items, the current one keeps its highlight when the other is a time
    /// machine item, because the skip lands back on the current item. Returns false when
    /// CanSelectInventoryItems does.
    /// </summary>
    public bool ConsoleSelectNextItem()
    {
        if (!CanSelectInventoryItems())
        {
            return false;
        }

        if (selectedItem && NumberOfItems > 1)
        {
            if (NumberOfItems > 2)
            {
                selectedItem.Dehighlight();
            }
            else
            {
                if (!GetName(GetPrevItemIndex()).StartsWith(TIME_MACHINE_ON_NAME))
                {
                    selectedItem.Dehighlight();
                }
            }
        }

        consoleSelectedItemIndex = GetNextItemIndex();

        if (GetName(consoleSelectedItemIndex).StartsWith(TIME_MACHINE_ON_NAME))
        {
            consoleSelectedItemIndex = GetNextItemIndex();
        }

        InventoryItem itemToSelect = GetItem(consoleSelectedItemIndex);

        if (selectedItem != itemToSelect)
        {
            // The held item is dropped first, so the next one is selected rather than used on it.
            Select(string.Empty);
            selectedItem = itemToSelect;
            selectedItem.Select();
        }

        return true;
    }

    /// <summary>
    /// Mirror of ConsoleSelectNextItem that steps backward through the row.
    /// </summary>
    public bool ConsoleSelectPrevioustItem()
    {
        if (!CanSelectInventoryItems())
        {
            return false;
        }

        if (selectedItem && NumberOfItems > 1)
        {
            if (NumberOfItems > 2)
            {
                selectedItem.Dehighlight();
            }
            else
            {
                if (!GetName(GetPrevItemIndex()).StartsWith(TIME_MACHINE_ON_NAME))
                {
                    selectedItem.Dehighlight();
                }
            }
        }

        consoleSelectedItemIndex = GetPrevItemIndex();

        if (GetName(consoleSelectedItemIndex).StartsWith(TIME_MACHINE_ON_NAME))
        {
            consoleSelectedItemIndex = GetPrevItemIndex();
        }

        InventoryItem itemToSelect = GetItem(consoleSelectedItemIndex);

        if (selectedItem != itemToSelect)
        {
            // The held item is dropped first, so the next one is selected rather than used on it.
            Select(string.Empty);
            selectedItem = itemToSelect;
            selectedItem.Select();
        }

        return true;
    }

    /// <summary>
    /// Returns the item at the console index, or null while that index is -1.
    /// </summary>
    public InventoryItem ConsoleGetSelectedItem()
    {
        if (consoleSelectedItemIndex > -1)
        {
            return items[consoleSelectedItemIndex];
        }

        return null;
    }
    
    #endregion

    /// <summary>
    /// Returns null for an index at or past numItems.
    /// </summary>
    public InventoryItem GetItem( int itemIndex )
    {
        if (itemIndex >= numItems)
        {
            return null;
        }

        return items[itemIndex];
    }

    public InventoryItem GetSelectedItem()
    {
        if (selectedItemIndex > -1)
        {
            return items[selectedItemIndex];
        }

        return null;
    }

    /// <summary>
    /// Returns an empty string past the filled slots, so StartsWith prefix checks on it come out
    /// false.
    /// </summary>
    public string GetName(int itemIndex)
    {
        if (itemIndex >= numItems)
        {
            return string.Empty;
        }

        return items[itemIndex].name;
    }

    /// <summary>
    /// Appends an item at the next free slot and replaces any existing item with the same name.
    /// When the row is full, the call does nothing.
    /// </summary>
    public void AddItem(string itemName, bool isLoading = false)
	{
		if( numItems >= MAX_ITEMS )
		{
			if (Game.DEBUG_BUILD)
			{
				Debug.LogError("Too many items in inventory!");
			}
			
			return;
		}
        
        // Drops any held item first, so the Select below selects a same-named item instead of
        // toggling it off.
        Select(string.Empty);
        // With the flag cleared, Select finds an existing item of this name and selects it without
        // moving it under the cursor. If such an item was found, selectedItemIndex is set and that
        // item is removed and destroyed below.
        showInCursor = false;
		Select(itemName);
		
		if( selectedItemIndex != -1 )
		{
			// The object is taken first because RemoveDone deselects it (setting the index to -1)
			// and shifts the array.
			InventoryItem prevSelectedItem = items[selectedItemIndex];
			RemoveDone( itemName );
			Destroy(prevSelectedItem.gameObject);
		}
		
		float xMax = Camera.main.orthographicSize * Camera.main.aspect / transform.localScale.x;
		
		GameObject itemObject = Instantiate( inventoryPrefab );
		items[numItems] = itemObject.GetComponent<InventoryItem>();
		
		// Scale is twice the slot width. The item starts exactly at its slot x, so FixedUpdate has
		// nothing to ease.
		items[numItems].transform.localScale = new Vector3(ITEM_WIDTH*2F, ITEM_WIDTH*2F, 1);
		items[numItems].transform.parent = transform;
		items[numItems].transform.localPosition = new Vector3( xMax - ITEM_WIDTH/2 -ITEM_SPACING/2 - (numItems) * (ITEM_WIDTH+ITEM_SPACING), 0.1F, POSITION_Z_OFFSET );
		// A click on the item routes to Select(string), and its finished removal animation routes
		// to RemoveDone.
		items[numItems].AddClickListener( new InventoryItem.Click( Select ) );
		items[numItems].AddAnimDoneListener( new InventoryItem.AnimDone( RemoveDone ) );
		items[numItems].name = itemName;
		
		items[numItems].Highlight(2);
		
		numItems++;

		if( !isLoading )
		{
			SaveState();
		}
	}
	
	
	/// <summary>
	/// Starts removal of the first item with this name by calling its Remove. The slot stays
	/// occupied until RemoveDone, which is registered as the item's AnimDone listener. SaveState
	/// leaves out items whose IsDying is true.
	/// </summary>
	public void RemoveItem( string itemName )
	{
		if (Game.DEBUG_BUILD)
			Debug.Log("ButtonsController.RemoveItem(" + itemName + ")");

		Tracker.LogEvent ("game", "puzzle", "use " + itemName);

        selectedItem = null;
		
		for( int i=0; i<numItems; i++ )
		{
			if( items[i].name == itemName )
			{
				items[i].Remove();
				if( i == selectedItemIndex )
				{
					Select(string.Empty);
				}

				SaveState();
				
				return;
			}
		}
		
		if (Game.DEBUG_BUILD)
		{
			Debug.LogError("Item " + itemName + " not found in ButtonController");
		}
	}
	
	
	/// <summary>
	/// Frees the slot of the last item with this name and compacts the array. Example: with [a,b,c]
	/// and b selected at index 1, removing a leaves [b,c,null] and moves both selection indices
	/// from 1 to 0, so they still name b.
	/// </summary>
	public void RemoveDone( string itemName )
	{
		if (Game.DEBUG_BUILD)
			Debug.Log("ButtonsController.RemoveDone(" + itemName + ")");

		// The loop does not stop early, so the last match wins. MAX_ITEMS means no match was
		// found.
		int index = MAX_ITEMS;
		for( int i=0; i<numItems; i++ )
		{
			if( items[i].name == itemName )
			{
				index = i;
			}
		}
		
		if( index == MAX_ITEMS )
		{
			if (Game.DEBUG_BUILD)
			{
				Debug.LogError("Item " + itemName + " cannot be removed, it is not found in ButtonController");
			}
			
			return;
		}
		
		if( index == selectedItemIndex )
		{
			Select(string.Empty);
		}
		else if( index < selectedItemIndex )
		{
			selectedItemIndex--;
			consoleSelectedItemIndex--;
		}
		
		// In C#, delegates built from the same method on the same instance compare equal, so these
		// new delegates match the ones AddItem registered.
		items[index].RemoveClickListener( new InventoryItem.Click( Select ) );
		items[index].RemoveAnimDoneListener( new InventoryItem.AnimDone( RemoveDone ) );
		
		for( int i=index; i<numItems-1; i++ )
		{
			items[i] = items[i+1];
		}
		numItems--;
		// Clears the vacated last slot so that only indices below numItems hold items.
		items[numItems] = null;
	}
	
	
	public void Select(InventoryItem item)
	{
		if (item)
		{
			Select(item.name);
		}
	}
	
	
	/// <summary>
	/// Toggles selection by name. Naming the selected item deselects it. Naming another item moves
	/// the selection to it. A name that matches nothing, such as string.Empty, just deselects. In
	/// mouse or console mode the held item's graphic is dimmed and halved and a highlight is placed
	/// on it, and deselection restores both; otherwise plain Highlight and Dehighlight are used.
	/// </summary>
	public void Select(string itemName)
	{
        if (Game.DEBUG_BUILD)
		    Debug.Log("(" + GetType() + ").Select(" + itemName + ")");

        // The flag is taken and reset at once, so a false set by AddItem affects only this call.
        bool showCursor = showInCursor;
        showInCursor = true;

		for( int i=0; i<numItems; i++ )
		{
			if( items[i].name == itemName )
			{
				if( selectedItemIndex > -1 )
				{
                    if (Game.IsUsingMouseOrConsole)
                    {
                        if (items[selectedItemIndex].gfxObj)
                        {
                            items[selectedItemIndex].gfxObj.ShowAndScale(SHOWN_ALPHA, Vector3.one * 0.5f, Vector3.one);
                        }

                        HideAndDestroyHighlight();
                    }
                    else
                    {
                        items[selectedItemIndex].Dehighlight();
                    }
				}

				// Naming the already selected item toggles it off and resets the cursor.
				if( selectedItemIndex == i )
				{
                    consoleSelectedItemIndex = -1;
					selectedItemIndex = -1;
                    selectedItem = null;

					// hide item under cursor
					CursorController.Instance.Reset();

					return;
				}
				
                consoleSelectedItemIndex = i;
				selectedItemIndex = i;
                selectedItem = items[i];

                // When showCursor is false, as during AddItem, the item is only highlighted and
                // not carried under the cursor.
                if (Game.IsUsingMouseOrConsole && showCursor)
				{
                    // show item under cursor
                    CursorController.Instance.SwitchCursor(CursorType.SHOWING_INVENTORY_ITEM);

                    if (selectedItem.gfxObj)
                    {
                        selectedItem.gfxObj.HideAndScale(HIDDEN_ALPHA, Vector3.one, Vector3.one * 0.5f);
                        HideAndDestroyHighlight();
                        CreateHighlight();
                    }                        
				}
                else
                {
                    selectedItem.Highlight(-1);
                }

				return;
			}
		}
		
        // No name matched, so any current selection is dropped and the cursor is reset in mouse or
        // console mode.
        if( selectedItemIndex > -1 )
        {
            items[selectedItemIndex].Dehighlight();

            if (Game.IsUsingMouseOrConsole)
            {
                if (items[selectedItemIndex].gfxObj)
                {
                    items[selectedItemIndex].gfxObj.ShowAndScale(SHOWN_ALPHA, Vector3.one * 0.5f, Vector3.one);
                }

                HideAndDestroyHighlight();

                CursorController.Instance.Reset();
            }
        }
        
        consoleSelectedItemIndex = -1;
        selectedItem = null;
		selectedItemIndex = -1;
	}

    /// <summary>
    /// Spawns the highlight under the same parent as the selected item's graphic, at that parent's
    /// local origin. Select calls this only after checking that gfxObj exists.
    /// </summary>
    protected void CreateHighlight()
    {
        if (itemSelectedHighlight)
        {
            selectedHighlight = Instantiate(itemSelectedHighlight);
            selectedHighlight.transform.parent = items[selectedItemIndex].gfxObj.transform.parent;
            selectedHighlight.transform.localPosition = Vector3.zero;

            ConsoleObjectHighlight consoleObjectHighlight = selectedHighlight.GetComponent<ConsoleObjectHighlight>();
            consoleObjectHighlight.Show(HIDDEN_ALPHA);
        }
    }

    /// <summary>
    /// An old highlight with a ConsoleObjectHighlight fades out and is destroyed in the Hide
    /// callback; one without it is destroyed at once. The field is cleared immediately either way,
    /// so CreateHighlight can add a new highlight while the old one fades.
    /// </summary>
    protected void HideAndDestroyHighlight()
    {
        if (selectedHighlight)
        {
            ConsoleObjectHighlight oldHighlight = selectedHighlight.GetComponent<ConsoleObjectHighlight>();

            if (oldHighlight)
            {
                oldHighlight.Hide(delegate
                {
                    Destroy(oldHighlight.gameObject);
                });
            }
            else
            {
                Destroy(selectedHighlight);
            }


            selectedHighlight = null;
        }
    }

    /// <summary>
    /// Switches items between baseName + "_on" and baseName + "_off" by renaming them: false turns
    /// _on into _off, and true does the reverse. Items already in the requested state are left
    /// alone. The state is saved even when nothing matched.
    /// </summary>
    public void Enable( string baseName, bool enable )
	{
		if (Game.DEBUG_BUILD)
			Debug.Log("ButtonController.Enable(" + baseName + ", " + enable + ")");
		
		for( int i=0; i<numItems; i++ )
		{
			if( items[i].name == baseName + "_on" && !enable )
			{
				Tracker.LogEvent ("game", "puzzle", "use " + baseName + "_on");
				Tracker.LogEvent ("game", "puzzle", "pickup " + baseName + "_off");
				items[i].Rename( baseName + "_off" );
			}
			else if( items[i].name == baseName + "_off" && enable )
			{
				Tracker.LogEvent ("game", "puzzle", "use " + baseName + "_off");
				Tracker.LogEvent ("game", "puzzle", "pickup " + baseName + "_on");
				items[i].Rename( baseName + "_on" );
			}
		}
		
		SaveState();
	}
	
	
	// pulsate an item
	public void Pulsate( string objName )
	{
		// Every item with this name pulsates, not only the first.
		for( int i=0; i<numItems; i++ )
		{
			if( items[i].name == objName )
			{
				items[i].Pulsate();
			}
		}
	}
}
