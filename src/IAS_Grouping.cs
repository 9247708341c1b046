/*
 * Serializable data holder pairing an integer screen ID with a list of slot ID strings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class IAS_Grouping{
	public int ScreenID{get; set;}
	
	private List<string> _SlotIDs = new List<string>();
	public List<string> SlotIDs
	{
		get{return _SlotIDs;}
		set{_SlotIDs = value;}
	}
}
