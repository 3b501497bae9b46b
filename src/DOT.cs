/*
 * Tracks one damage-over-time effect: its end time, tick interval, damage per tick, icon and
 * owner. Each call to GetDamage reports whether a tick is due now or whether the effect has
 * expired, and Update merges a repeated effect of the same kind into this one.
 */
using System;
using UnityEngine;

[Serializable]
public class DOT
{	
	public const string DOT_ACID = "poison";
	public const string DOT_BLEED = "bleeding";
	
	public string type;
	private float ending;
	private float lastDamage;
	private float interval;
	private float damage;
	public Sprite icon;
	
	public string owner;
	
	public DOT(string _type, float _duration, float _interval, float _damage, string _owner)
	{
		type = _type;

		interval = _interval;
		damage = _damage;
		ending = Time.time + _duration;
		lastDamage = Time.time;
		
		owner = _owner;
		
		switch(type) {
		case DOT_ACID:
			icon = AdditionalSpritesHelper.Instance.icon_acid;
			break;
		case DOT_BLEED:
			icon = AdditionalSpritesHelper.Instance.icon_bleed;
			break;
		// Any type other than the two constants gets the bleed icon.
		default:
			icon = AdditionalSpritesHelper.Instance.icon_bleed;
			break;
		}
	}
	
	/// <summary>
	/// Stacks a repeat: the duration adds to the remaining time, the shorter interval and the
	/// higher damage win, and the newest owner gets the credit.
	/// </summary>
	public void Update(float _duration, float _interval, float _damage, string _owner) 
	{
		ending += _duration;
		
		interval = Mathf.Min(interval, _interval);		
		damage = Mathf.Max(damage, _damage);
		
		owner = _owner;
	}
	
	public float GetDamage()
	{
		// Returns -1 to mean expired; the half-interval grace lets a tick landing near the end
		// still fire.
		if (Time.time > ending + interval / 2) {
			return -1;
		}
		
		if (Time.time >= lastDamage + interval) {
			lastDamage = Time.time;
			
			return damage;
		}
		
		return 0;
	}
}
