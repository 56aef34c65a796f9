/*
 * Radio-style buttons: buttons sharing a group string are kept in a static registry, and selecting
 * one deselects every other selected button in that group. Awake registers the button and
 * OnDestroy unregisters it, so the registry follows live buttons. The select and disable setters
 * switch which of the normal, selected and disabled sprites is shown, and select raises onSelected
 * whenever it is set true.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIButtonAction : MonoBehaviour {
	public delegate void EventSelected(UIButtonAction c);
	
	public event EventSelected	onSelected;

	public string		group;
	public UISprite 	SpriteNormal;
	public UISprite 	SpriteSelected;
	public UISprite 	SpriteDisabled;
	
	bool		_selected = false;
	bool		_disabled = false;
	
	public static Dictionary<string, List<UIButtonAction> > 	s_groups 
		= new Dictionary<string, List<UIButtonAction>>();
	
	public static void AddGroupButton(UIButtonAction btn)
	{
		if (! s_groups.ContainsKey(btn.group))
		{
			s_groups.Add(btn.group, new List<UIButtonAction>());
		}
		
		// Removing first keeps a button from appearing twice when it is registered again; it also
		// moves the button to the end of the list.
		s_groups[btn.group].Remove(btn);
		s_groups[btn.group].Add(btn);
	}
	
	public static void RemoveGroupButton(UIButtonAction btn)
	{
		if (s_groups.ContainsKey(btn.group))
		{
			s_groups[btn.group].Remove(btn);
		
			// Empty groups are dropped so the dictionary holds only groups with live buttons.
			if (s_groups[btn.group].Count == 0)
			{
				s_groups.Remove(btn.group);
			}
		}
	}
	
	public static UIButtonAction GetSelected(string group)
	{
		if (s_groups.ContainsKey(group))
		{
			List<UIButtonAction> buttons = s_groups[group];
			
			foreach (var button in buttons)
			{
				if (button.select)
				{
					return button;
				}
			}
		}
		
		return null;
	}
	
	public virtual void Awake()
	{
		AddGroupButton(this);
		
		select = false;
	}
	
	public virtual void OnDestroy()
	{
		RemoveGroupButton(this);
		onSelected = null;
	}
	
	public bool select
	{
		get
		{
			return _selected;
		}
		set
		{
			if (_disabled)
			{
				if (value)
					return;
			}

			// Selecting needs the group entry that Awake creates, or the lookup throws. The loop
			// also clears this button if it was already selected, and _selected is then set true
			// again below, so onSelected fires on every true assignment.
			if (value)
			{
				List<UIButtonAction> buttons = s_groups[group];
				
				foreach (UIButtonAction but in buttons)
				{
					if (but.select)
					{
						but.select = false;
					}
				}
			}
			
			_selected = value;
			
			if (SpriteDisabled != null)
				SpriteDisabled.gameObject.SetActive(_disabled);
			
			SpriteNormal.gameObject.SetActive(!_disabled && !_selected);
			SpriteSelected.gameObject.SetActive(!_disabled && _selected);
			
			if (_selected && onSelected != null)
			{
				onSelected(this);
			}
		}
	}
	
	public bool disable
	{
		get
		{
			return _disabled;
		}
		set
		{
			_disabled = value;
			
			if (SpriteDisabled != null)
				SpriteDisabled.gameObject.SetActive(_disabled);
			
			SpriteNormal.gameObject.SetActive(!_disabled && !_selected);
			SpriteSelected.gameObject.SetActive(!_disabled && _selected);
			
			if (_disabled)
			{
				select = false ;
			}
		}
	}

	
	public virtual void OnPress(bool state) {
		if (state)
		{
			select = true;	
		}
	}
}
