using System;
/**
 * This class is created to ultilize the over 80+ available subscriptions of Button
 * like press, click, unpress, etc.. This is needed because MonoBehaviours actually limit
 * the amount of Separate Buttons variables to be made in a single class that can be used.
 * Instead, this objects allows class to sub-class huge amount of buttons, maintaining it's simplicity
 * */

using UnityEngine;

public class SButton : MonoBehaviour {
	
	public Action onClick;
	private bool _isPressed = false;
	public Action<bool> onPress;
    public Action onDown;
	
	/// <summary>
	/// Needs a Collider on this object. A press fires onDown, then onPress(true).
	/// </summary>
	void OnMouseDown(){
        if(onDown != null)
        {
            onDown();
        }
		if(onPress != null){
			onPress(true);	
		}
	}
	
	/// <summary>
	/// Fires even when released off the collider; onClick runs before onPress(false).
	/// </summary>
	void OnMouseUp(){
		if(onClick != null){
			onClick();
		}
		if(onPress != null){
			onPress(false);
		}
	}
	
	/*
	 * This resets the current object description
	 * */
	public void Reset(){
		// Drops every subscriber, including ones added elsewhere.
		onClick = null;
		onPress = null;
        onDown = null;
	}
	
}
