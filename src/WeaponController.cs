/*
 * Runs a weapon through its cycle on each physics step. Charge starts a timed charge, and Attack
 * gives permission to release it. FixedUpdate moves the weapon from charging to charged, then
 * plays the attack for attackDuration. After that it spends one unit of resource if damage was
 * done and drops a grade once resource runs out. ChangeToGrade copies one entry of grades into the
 * stat fields and shows only that grade's sprite. Subclasses supply the per-step charge and attack
 * behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class WeaponController : MonoBehaviour
{
    private PlayerController player;

    public string displayName;

    public GameObject sheathedObject;
    [Header("Grades")]
    public WeaponGradeInfo[] grades;
    [Header("Stats from grade")]
    public float damage;
    public float throwBack;
    public float resource;
    protected float speedPenalty;
    protected float speedPenaltyOnCharge;
    protected float chargeStartedTS;
    protected float chargeDuration;
    protected float chargeDurationOnMaxAgility;
    [Header("Common stats")]
    public float rotationSpeed;

    protected float realChargeDuration;
    protected float attackStartedTS;
    public float attackDuration;
    [Header("Resource")]
    public float currentResource;
    public string currentGradeName;
    public int currentGradeId;
    
    public GameObject pickUp;

    [Header("States")]
    public bool isAttackLaunched;
    public bool isDamaging;
    public bool damageDone;
    public bool isCharging;
    public bool isCharged;
    public bool isAttackAllowed;

    protected GameObject weapon;

    protected bool onRestPoint = true;
    protected bool onChargePoint = false;

    public virtual void Start()
    {
        // Once the weapon child is cached, later Start calls return here, including the one Unity
        // makes after ChangeToGrade has already run Start.
        if (weapon) return;

        weapon = transform.FindChild("weapon").gameObject;
        player = GameObject.FindWithTag("Player").GetComponent<PlayerController>();

        // A non-zero currentResource set beforehand is kept over the grade's full resource that
        // the ChangeToGrade call at the end gives.
        float presetResource = currentResource;
        if (currentResource == 0)
        {
            currentResource = resource;
        }

        foreach (WeaponGradeInfo grade in grades)
        {
            // Each grade's sprite is the child named "sprite:" plus the grade name. A grade
            // without one keeps a null gradeObject, which ActivateGrade skips.
            Transform sprite = weapon.transform.FindChild("sprite:"+grade.name);
            if (!sprite)
            {
                Debug.Log(name + " cannot find grade "+grade.name);
                continue;
            }
            grade.gradeObject = sprite.gameObject;
            grade.gradeObject.SetActive(false);
        }

        // weapon is set by now, so this applies the stats directly instead of calling Start again.
        ChangeToGrade(currentGradeId);
        if (presetResource != 0) currentResource = presetResource;
    }

    public virtual void Charge()
    {
        chargeStartedTS = Time.time;
        onRestPoint = false;
        isCharging = true;
    }

    /// <summary>
    /// Only grants permission: an Attack made during charging waits in FixedUpdate until the charge
    /// completes.
    /// </summary>
    public virtual void Attack()
    {
        isAttackAllowed = true;
    }

    public bool IsActive()
    {
        return isCharging || isCharged;
    }

    /// <summary>
    /// For example, speedPenalty 0.2 and speedPenaltyOnCharge 0.3 give 0.5 while charging or
    /// charged.
    /// </summary>
    public virtual float GetPenalty()
    {
        if (isCharging || isCharged) return speedPenalty + speedPenaltyOnCharge;
        else return speedPenalty;
    }

    /// <summary>
    /// Clears the charge and pending attack but leaves timestamps and rest and charge points as
    /// they are.
    /// </summary>
    public virtual void Draw()
    {
        isCharging = false;
        isCharged = false;
        isAttackLaunched = false;
        isAttackAllowed = false;
    }

    protected abstract void ChargeAction();
    protected abstract void AttackAction();
    protected virtual void AfterAttackAction() { }
    protected virtual void AfterWearOutAction(GameObject next) { }

    protected void FixedUpdate()
    {
        // Mathf.Lerp clamps agility/4 to 0..1, so agility 4 or more gives the max-agility time.
        // For example, 1 and 0.5 at agility 2 give 0.75.
        realChargeDuration = Mathf.Lerp(chargeDuration, chargeDurationOnMaxAgility, player.agility / 4f);

        if (isCharging)
        {
            ChargeAction();
            if (Time.time - chargeStartedTS >= realChargeDuration)
            {
                isCharged = true;
                isCharging = false;
                onChargePoint = true;
            }
        }

        if (isCharged && isAttackAllowed)
        {
            // Setup runs only on the first step of an attack. Later steps inside attackDuration
            // just call AttackAction.
            if (!isAttackLaunched)
            {
                isAttackLaunched = true;
                onChargePoint = false;
                // Cleared here and checked when the attack ends, so only a swing that did damage
                // costs resource.
                damageDone = false;
                attackStartedTS = Time.time;

                GetComponent<AudioSource>().Play();
            }

            if (Time.time - attackStartedTS <= attackDuration)
            {
                AttackAction();
            }
            else
            {
                AfterAttackAction();

                // With resource 10 at grade 1, the advice shows on each hit that leaves
                // currentResource below 2.
                if (damageDone && currentResource > 0)
                {
                    currentResource--;
                    if (currentGradeId == 1 && currentResource < (resource * 0.2f)) AdviceHelper.Instance.ShowAdvice("WeaponDurability");
                }
                // Grade 0 never degrades further, so its resource just stays at 0.
                if (currentResource <= 0 && currentGradeId != 0)
                {
                    Degrade();
                }

                // Returns to rest, so Charge is needed again before the next attack.
                isDamaging = false;
                isAttackLaunched = false;
                isCharged = false;
                isAttackAllowed = false;
                onRestPoint = true;
            }

        }
    }

    /// <summary>
    /// The id is stored first so that, if Start must run, its own ChangeToGrade(currentGradeId)
    /// applies this grade. Switching grade always refills currentResource.
    /// </summary>
    public void ChangeToGrade(int id)
    {
        currentGradeId = id;

        if (!weapon)
        {
            Start();
            return;
        }

        WeaponGradeInfo grade = grades[id];

        currentGradeName = grade.name;
        damage = grade.damage;
        throwBack = grade.throwBack;
        speedPenalty = grade.speedPenalty;
        speedPenaltyOnCharge = grade.speedPenaltyOnCharge;
        chargeDuration = grade.chargeDuration;
        chargeDurationOnMaxAgility = grade.chargeDurationOnMaxAgility;
        resource = grade.resource;
        currentResource = resource;

        ActivateGrade(currentGradeName);
    }

    private void ActivateGrade(string name)
    {
        foreach (WeaponGradeInfo grade in grades)
        {
            if (!grade.gradeObject) continue;

            if (grade.name == name)
            {
                grade.gradeObject.SetActive(true);
            }
            else
            {
                grade.gradeObject.SetActive(false);
            }
        }
    }

    public void Upgrade()
    {
        // At the top grade nothing changes.
        if (currentGradeId != grades.Length - 1)
        {
            ChangeToGrade(currentGradeId + 1);
            Debug.Log("Your " + displayName + " is " + currentGradeName + " now!");
        }
    }

    public void Degrade()
    {
        if (currentGradeId != 0)
        {
            ChangeToGrade(currentGradeId - 1);
            Debug.Log("Your " + displayName + " is " + currentGradeName + " now!");

            // Reaching grade 0 counts as broken. Any higher grade is only worn down.
            if (currentGradeId == 0)
            {
                RTInterface.Instance.ShowPopup("WeaponPopup", "broke");
                AdviceHelper.Instance.ShowAdvice("WeaponBreak");
            }
            else
            {
                RTInterface.Instance.ShowPopup("WeaponPopup", "worn down");
                AdviceHelper.Instance.ShowAdvice("WeaponDownGrade");
            }
            
        }
    }

    public string GetFullName()
    {
        return currentGradeName + " " + displayName;
    }
}
