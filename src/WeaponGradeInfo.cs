/*
 * Holds one grade's stats and visuals. ChangeToGrade copies them into a weapon, and
 * WeaponController.Start fills gradeObject from the matching sprite child.
 */
using System;
using UnityEngine;

[Serializable]
public class WeaponGradeInfo
{
    public string name;
    public float damage;
    public float throwBack;
    public float speedPenalty;
    public float speedPenaltyOnCharge;
    public float chargeDuration;
    public float chargeDurationOnMaxAgility;
    public float resource;

    public GameObject gradeObject;
    public Sprite interfaceIcon;
}
