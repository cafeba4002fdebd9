/*
 * Sets up and runs a pooled zombie enemy: Init caches the colliders, body materials and hair
 * materials once, resets health to 30, picks a random face and blood color, and registers with
 * NewAI or re-inits the unit it already has. Damage lowers Health, and CheckDie, subscribed to
 * OnHealthChanged, calls Die when it reaches zero. Die is guarded by DieState; it detaches the
 * enemy from its spawn point, disables its colliders and starts a coroutine that burns the
 * materials out before handing the object to RespawnManager.PutBack. Init checks each cache and
 * NewAIid before filling them, so the same object can go through Init again after being put back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AI_Agent_Enemy : AI_Agent
{
    public PhysicMaterial FireSparks;
    /// <summary>
    /// Makes Die act once per life; Init clears it for the next one.
    /// </summary>
    private bool DieState = false;
    private Animator Animator;
    public bool isDoctor;
    public bool isWorker;
    public bool isOffice;
    public bool isSport;
    public bool isMilitary;
    public bool isCivillian;
    public bool isPolice;
    public SpawnPont point;

    /// <summary>
    /// -1 means not yet registered with NewAI; after the first Init it is the index into
    /// NewAI.AIUnits that TakeDamage and GetUnit use.
    /// </summary>
    public int NewAIid = -1;

    /// <summary>
    /// Filled on the first Init only; DieEnemy indexes [0] and [1], so both body renderers must
    /// exist.
    /// </summary>
    private List<Material> ZombieMaterials = new List<Material>();
    private List<Material> HairMaterials = new List<Material>();
    private List<Collider> Colliders = new List<Collider>();

    public override void Init()
    {
        // Caches only when empty, so a reused object does not add duplicate entries; inactive
        // children are included.
        if (Colliders.Count == 0)
        {
            Colliders.AddRange(GetComponentsInChildren<Collider>(true));
        }
        // Keeps an assigned root bone, otherwise takes the root bone of the first
        // SkinnedMeshRenderer.
        root_bone = root_bone ?? GetComponentsInChildren<SkinnedMeshRenderer>(true)[0].rootBone.gameObject;
        if (Animator == null)
        {
            Animator = GetComponent<Animator>();
        }
        AIType = _AI_Type.Enemy_AI;
        gameObject.tag = "Enemy";
        SphereCollider sCol = GetComponent<SphereCollider>();
        if (ZombieMaterials.Count <= 0)
        {
            // Renderer.material returns an instance owned by that renderer, so the face and blood
            // settings below change only this zombie.
            ZombieMaterials.Add(GetComponentsInChildren<SkinnedMeshRenderer>(true)[0].material);
            ZombieMaterials.Add(GetComponentsInChildren<SkinnedMeshRenderer>(true)[1].material);
        }

        // Hair is cached only if the Hairs node exists: three hair meshes for objects whose name
        // contains "Female", plus the pumpkin mesh wherever it is present.
        if (HairMaterials.Count <= 0 && transform.Find("master/Reference/Hips/Spine/Spine1/Spine2/Neck/Head/Hairs") != null)
        {
            if (transform.name.Contains("Female"))
            {
                HairMaterials.Add(transform.Find("master/Reference/Hips/Spine/Spine1/Spine2/Neck/Head/Hairs/Hair_1").GetComponent<MeshRenderer>().material);
                HairMaterials.Add(transform.Find("master/Reference/Hips/Spine/Spine1/Spine2/Neck/Head/Hairs/Hair_2").GetComponent<MeshRenderer>().material);
                HairMaterials.Add(transform.Find("master/Reference/Hips/Spine/Spine1/Spine2/Neck/Head/Hairs/Hair_3").GetComponent<MeshRenderer>().material);
            }

            if (transform.Find("master/Reference/Hips/Spine/Spine1/Spine2/Neck/Head/Hairs/pumpkin/Sphere001") != null)
            {
                HairMaterials.Add(transform.Find("master/Reference/Hips/Spine/Spine1/Spine2/Neck/Head/Hairs/pumpkin/Sphere001").GetComponent<MeshRenderer>().material);
            }
        }

        // The sphere collider is made solid with radius 0.5 on every Init.
        sCol.isTrigger = false;
        sCol.radius = 0.5f;
        sCol.enabled = true;
        CurrentTarget = null;
        Health = 30;
        SetColliders(true);
        DieState = false;
        // One face index and one blood color are shared by both body materials so the two meshes
        // match; green and alpha of the blood color are fixed at 1.
        int Face = Utils.RandomRange(0, 7);
        Vector4 BloodColor = new Vector4(Utils.RandomRange(0, 1), 1, Utils.RandomRange(0, 1), 1);
        foreach (Material m in ZombieMaterials)
        {
            // Setting _Value back to 0 undoes the burn applied by DieEnemy in the previous life.
            m.SetInt("_Value", 0);
            m.SetInt("_Face", Face);
            m.SetVector("_BloodColor", BloodColor);
        }
        foreach (Material m in HairMaterials)
        {
            m.SetFloat("_Value", 0);
        }
        // DieEnemy removes this handler when it finishes, so each life has one subscription.
        OnHealthChanged += CheckDie;
        // The first Init registers a new unit; later Inits re-initialize the unit already stored
        // at NewAIid.
        if (NewAIid < 0)
        {
            NewAIid = NewAI.GetInstance().RegisterEnemyUnit(gameObject);
        }
        else
        {
            NewAI.GetInstance().AIUnits[NewAIid].Init();
        }
    }

    private void CheckDie()
    {
        if (Health <= 0)
        {
            Die();
        }
    }

    public override void TakeDamage(int DamageValue)
    {
        // Being hit while the unit is in the Crawl state unlocks an achievement.
        if (NewAI.GetInstance().AIUnits[NewAIid].State == NewAI.AIUnitState.Crawl)
        {
            Achievement_Unlocker.GetInstance().UnlockAchievement(Achievement_Unlocker.AchievementList.achievement_stay_away);
        }
        Health -= DamageValue;
    }

    public override void Die()
    {
        if (!DieState)
        {
            DieState = true;
            // Forcing Health to 0 makes the neutral agent's Health > 0 check reject a dying enemy.
            Health = 0;
            if (point != null)
            {
                point.Spawned.Remove(this);
            }
            point = null;
            // Colliders go off at once so the corpse takes no more hits or triggers while it
            // burns.
            SetColliders(false);
            StartCoroutine(DieEnemy());
        }
    }

    private IEnumerator DieEnemy()
    {
        // The kill is counted once, before the one-second delay.
        StatisticsManager.GetInstance().Kills++;
        yield return new WaitForSeconds(1.0f);
        float Burn = 0;
        EffectManager.GetInstance().InstantiateEffect(FireSparks, root_bone.transform.position, root_bone.transform.up);
        // Burn grows by deltaTime × 2, so the fade takes about half a second; at 60 fps that is
        // about 0.033 per frame, roughly 15 frames.
        while (Burn < 1.0f)
        {
            ZombieMaterials[0].SetFloat("_Value", Mathf.Clamp(Burn, 0.0f, 1.0f));
            ZombieMaterials[1].SetFloat("_Value", Mathf.Clamp(Burn, 0.0f, 1.0f));
            if (HairMaterials != null)
            {
                for (int i = 0; i < HairMaterials.Count; i++)
                {
                    HairMaterials[i].SetFloat("_Value", Mathf.Clamp(Burn, 0.0f, 1.0f));
                }
            }
            yield return null;
            Burn += Time.deltaTime * 2.0f;
        }
        // Handed back to the pool first; CheckDie is unsubscribed afterwards, so the next Init's
        // += leaves exactly one handler.
        RespawnManager.GetInstance().PutBack(gameObject);
        OnHealthChanged -= CheckDie;
    }

    private void SetColliders(bool isOn)
    {
        foreach (Collider c in Colliders)
        {
            c.enabled = isOn;
        }
    }

    /// <summary>
    /// Valid only after Init has set NewAIid.
    /// </summary>
    public NewAI.AIUnit GetUnit()
    {
        return NewAI.GetInstance().AIUnits[NewAIid];
    }
}
