/*
 * Draws a horizontal, touch-scrollable row of icon buttons and separators with IMGUI. A tap
 * toggles an item's checked state and reports it through EventItemSelect. Awake loads the skin and
 * arrow textures for the current resolution type, Start sizes the list, and UpdateContents caches
 * each item's x position. UpdateContents must run again after items change, because OnGUI indexes
 * those cached positions by item.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class HorizScrollList : MonoBehaviour
{
	/// <summary>
	/// Raised after an item's checked state has been toggled, with the item that changed.
	/// </summary>
	public delegate void OnListItemSelected( HorizScrollList sender, ListItem selectedItem );
    public Rect listRect = new Rect(50, 0, 250, 145);
    public float itemsWidth = 100, itemsHeight = 100;
    public float itemsHorizSpace;
    public float separatorSpace = 5;
    public float listHeight;
    public List<ListItem> items = new List<ListItem>( 20 );
	
    public GUISkin customSkin;
	public OnListItemSelected EventItemSelect;
	
	public Vector2 scrollPos;
	
    public Texture2D selectIcon, darkTexture;
	
    public bool isInputEnabled = true;
    public bool isFocused;
    public Rect darkRect = new Rect(0, 0, 750, 145);

    Rect viewRect;

    Rect itemRect;
    Rect separatorRect;

    float[] itemsPosX;
	
    bool wasDragged;
	
	public CustomCarManager carManager;

    public static HorizScrollList Create(string gameObjName)
    {
        // Makes a new object whose only component is this list.
        GameObject go = new GameObject(gameObjName, new System.Type[] { typeof(HorizScrollList) });
    
        return go.GetComponent<HorizScrollList>();
    }

    /// <summary>
    /// Adds the list to an existing object found by name, or returns null when no object has that
    /// name.
    /// </summary>
    public static HorizScrollList AttachTo(string gameObjName)
    {
        GameObject go = GameObject.Find(gameObjName);

        if (go == null)
            return null;

        return go.AddComponent<HorizScrollList>();
    }

    void Awake()
    {
        customSkin = ResourcesEx.Load("MyCar/customize_bar_" + Globals.resType.ToLower()) as GUISkin;
        // The list height follows the height of the skin's scroll view background texture; Start
        // copies it into listRect.
        listHeight = customSkin.scrollView.normal.background.height;

        leftArrow = ResourcesEx.Load("MyCar/Textures/interface/" + Globals.resType.ToUpper() + "/bar_left") as Texture2D;
        rightArrow = ResourcesEx.Load("MyCar/Textures/interface/" + Globals.resType.ToUpper() + "/bar_right") as Texture2D;
    }

    // Use this for initialization
    void Start()
    {
        listRect.height = listHeight;
        UpdateContents();
    }

    public void UpdateContents()
    {
        if (Globals.resType == "HD")
        {
            // Items are centered vertically in the list, with a small extra offset that differs by
            // resolution type.
            itemRect = new Rect(0, listRect.height * 0.5f - itemsHeight * 0.5f + 8, itemsWidth, itemsHeight);
            separatorRect = new Rect(0, listRect.height * 0.5f - itemsHeight * 0.5f + 8, itemsWidth, itemsHeight);
        }
        else
        {
            itemRect = new Rect(0, listRect.height * 0.5f - itemsHeight * 0.5f + 4, itemsWidth, itemsHeight);
            separatorRect = new Rect(0, listRect.height * 0.5f - itemsHeight * 0.5f + 5, itemsWidth, itemsHeight);
        }
		
        float fullWidth = CacheItemsPositions();
        viewRect = new Rect(0, 0, fullWidth, itemsHeight + 25);
		
		// The arrow buttons sit at the bottom-left and bottom-right corners of the screen.
		leftArrowRect = new Rect(0, Globals.ScreenHeight - leftArrow.height, leftArrow.width, leftArrow.height);
		rightArrowRect = new Rect(Globals.ScreenWidth - rightArrow.width, Globals.ScreenHeight - rightArrow.height, rightArrow.width, rightArrow.height);
    }

    /// <summary>
    /// Fills itemsPosX with each entry's left edge and returns the total content width.
    /// </summary>
    float CacheItemsPositions()
    {
        itemsPosX = new float[items.Count];

        float sum = 0;
        float lastItemWidth = 0;
        float lastSpace = 0;

        // An empty list reports itemsHorizSpace as its width.
        if (items.Count == 0)
        {
            return itemsHorizSpace;
        }

        if (items[0].isSeparator == true)
        {
            lastSpace = separatorSpace;
        }
        else
        {
            lastSpace = itemsHorizSpace;
        }

        for (int i = 0; i < itemsPosX.Length; i++)
        {
            if (items[i].isSeparator == true)
            {
                sum = itemsPosX[i] = sum + lastItemWidth + separatorSpace;
                lastItemWidth = items[i].icon.width;
                lastSpace = separatorSpace;
            }
            else
            {
                // Each x is the previous x plus the previous width plus a gap. The gap is
                // separatorSpace before a separator; otherwise it is the gap that followed the
                // previous entry. Example: with width 100, itemsHorizSpace 10, separatorSpace 5,
                // and entries item, separator 20 wide, item, the positions are 10, 115 and 140 and
                // the total is 250.
                sum = itemsPosX[i] = sum + lastItemWidth + lastSpace;
                lastItemWidth = itemsWidth;
                lastSpace = itemsHorizSpace;
            }
        }

        return sum + lastItemWidth + lastSpace;
    }

	Texture2D leftArrow, rightArrow;
	Rect leftArrowRect, rightArrowRect;
	void OnGUI()
	{
        if (carManager.storyTextShown)
        {
            return;
        }
        GUI.skin = customSkin;

		Event e = Event.current;
		switch (e.type) {
			case EventType.Repaint:
				// Focus is refreshed only on repaint, from whether the pointer is inside the list.
				isFocused = listRect.Contains (e.mousePosition);
				break;
			case EventType.MouseDrag:
                if (CustomInput.touchCount > 0 && isInputEnabled)
            	{
                    CustomInput.TouchInfo touch = CustomInput.GetTouch(0); 
					// A move of more than 2 pixels, in this event or since the touch began, counts
					// as a drag. It scrolls at twice the finger's movement only while the list has
					// focus; otherwise the event is dropped.
					if ( Mathf.Abs( touch.deltaPosition.x ) > 2 ||  Mathf.Abs( touch.position.x - touch.beginPosition.x ) > 2 )
					{
                        wasDragged = true;
						if (isFocused) {
							this.scrollPos.x -= touch.deltaPosition.x * 2;
							break;
						}
					}
            	}
				return;
			case EventType.MouseUp:
                // A release that ends a drag is swallowed, so the buttons do not toggle on it.
                if (wasDragged) {
                    wasDragged = false;
                    return;
                }
				break;
			case EventType.MouseDown:
                if (wasDragged)
                {
                    wasDragged = false;
                }
				break;
			// Layout and every other event type return here, so drawing and button handling happen
			// only on repaint, drag, mouse up and mouse down.
			default:
				return;
		}

        // Left & right button handling
        if (CustomInput.touchCount > 0 && isInputEnabled)
        {
            CustomInput.TouchInfo touch = CustomInput.GetTouch(0);
            // Touch y is flipped into GUI coordinates. A touch must both start and stay on an
            // arrow to scroll 5 pixels per handled event.
            var touchMousePosition = new Vector2(touch.position.x, Globals.ScreenHeight - touch.position.y);
            var beginTouchPos = new Vector2(touch.beginPosition.x, Globals.ScreenHeight - touch.beginPosition.y);
			
			if (leftArrowRect.Contains(touchMousePosition) && leftArrowRect.Contains(beginTouchPos)) {
				this.scrollPos.x -= 5;
				isFocused = true;
			}
			else if (rightArrowRect.Contains(touchMousePosition) && rightArrowRect.Contains(beginTouchPos)) {
				this.scrollPos.x += 5;
				isFocused = true;
			}
        }
		
        // Vertical scrolling is pinned at zero.
        scrollPos.y = 0;

        scrollPos = GUI.BeginScrollView(listRect, scrollPos, viewRect, false, false);
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].isSeparator)
            {
                separatorRect.x = itemsPosX[i];
                separatorRect.width = items[i].icon.width;
                GUI.DrawTexture(separatorRect, items[i].icon, ScaleMode.ScaleToFit);
            }
            else
            {
                itemRect.x = itemsPosX[i];

                // The button is still drawn while input is disabled, but a click then does not
                // toggle it.
                if (GUI.Button(itemRect, items[i].icon) && isInputEnabled)
                {
                    items[i].isChecked = !items[i].isChecked;
                    
					if (EventItemSelect != null) {
						EventItemSelect(this, items[i]);
					}
                }
                
				if (items[i].isChecked)
                {
                    GUI.DrawTexture(itemRect, selectIcon);
                }
            }
        }
        GUI.EndScrollView();
		
		if (scrollPos.x > 0)
		{
			GUI.DrawTexture(leftArrowRect, leftArrow);	
		}
		
		// Each arrow is shown only while there is content left to scroll toward its side.
		if (scrollPos.x < viewRect.width - listRect.width + customSkin.verticalScrollbar.fixedWidth)
		{
			GUI.DrawTexture(rightArrowRect, rightArrow);	
		}

        if (carManager.raceMenuShown)
        {
            GUI.DrawTexture(darkRect, darkTexture);
        }
    }
}
