/*
 * Plain data holder for one list entry: an icon, separator and checked flags, and arbitrary
 * attached data.
 */
using UnityEngine;

public class ListItem {
	public Texture2D icon;
	public bool isSeparator;
	public bool isChecked;
	public object customData;
	
	public ListItem() { }
	public ListItem(Texture2D _itemIcon, bool _isSeparator, object _customData = null) {
		icon = _itemIcon;
		isSeparator = _isSeparator;
		customData = _customData;
	}
}
