/*
 * Pairs a status name and sprite with the scene object that shows them.
 */
using System;
using UnityEngine;

[Serializable]
public class StatusIcon
{
	public string name;
	public Sprite icon;
	public GameObject obj;
	
	public StatusIcon(string _name, Sprite _icon) {
		name = _name;
		icon = _icon;
	}
	
	public void Destroy() {
		UnityEngine.Object.Destroy(obj);
	}
}
