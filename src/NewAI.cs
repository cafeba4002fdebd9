using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The zombies' brain. Every pooled enemy is registered once as an AIUnit and driven from here each
/// frame through its NavMeshAgent, Animator, AudioPlayer and Zombie_Damagers. Sleeping units
/// stand, walking units go to a noise, chasing units run at the player (or a barricade in the
/// way) and bite in reach, eating units walk to a body and eat it, badly hurt units crawl.
/// </summary>
public class NewAI : Singleton<NewAI>
{
    private const string LogPrefix = "NewAI ";

    /// <summary>
    /// RespawnManager returns only Sleep, Walk and Eat units to the pool: the others are busy.
    /// </summary>
    public enum AIUnitState
    {
        Sleep,
        Walk,
        Chase,
        Eat,
        Crawl,
        Dead
    }

    [Header("Senses")]
    public float SightDistance = 15f;
    /// <summary>
    /// Cosine of half the field of view: 0.5 sees 60 degrees to each side.
    /// </summary>
    public float SightCos = 0.5f;
    public float EyeHeight = 1.6f;
    /// <summary>
    /// The player is heard (steps) this near, whatever is in the way.
    /// </summary>
    public float HearDistance = 4f;
    /// <summary>
    /// A chase outside arena mode is given up this far away.
    /// </summary>
    public float LoseDistance = 40f;
    [Header("Moves")]
    public float WalkSpeed = 1f;
    public float RunSpeed = 3f;
    public float CrawlSpeed = 0.6f;
    [Header("Attack")]
    public float AttackDistance = 1.6f;
    public float StopDistance = 1.2f;
    public float BiteInterval = 1f;
    public float EatDistance = 1.5f;
    public float EatCallRadius = 10f;
    /// <summary>
    /// Share of its spawn health at or below which a unit crawls: 30 health crawls at 10.
    /// </summary>
    [Range(0, 1)]
    public float CrawlHealth = 0.34f;
    [Header("Timing")]
    public float ThinkInterval = 0.2f;
    public float GroanMin = 5f;
    public float GroanMax = 12f;

    public List<AIUnit> AIUnits = new List<AIUnit>();
    private List<GameObject> Neutrals = new List<GameObject>();
    private GameObject Human;
    private AI_Agent HumanAgent;

    [System.Serializable]
    public class AIUnit
    {
        public GameObject Unit;
        public AIUnitState State;
        /// <summary>
        /// Where a walking unit goes.
        /// </summary>
        public Vector3 Destination;

        private NewAI Brain;
        private AI_Agent Agent;
        private UnityEngine.NavMeshAgent Nav;
        private Animator Anim;
        private AudioPlayer Audio;
        private Zombie_Damager[] Damagers;
        private int StartHealth;
        private bool Eating;
        private float ThinkTimer;
        private float BiteTimer;
        private float SoundTimer;

        public AIUnit(NewAI brain, GameObject unit)
        {
            Brain = brain;
            Unit = unit;
            Agent = unit.GetComponent<AI_Agent>();
            Nav = unit.GetComponent<UnityEngine.NavMeshAgent>();
            Anim = unit.GetComponent<Animator>();
            Audio = unit.GetComponent<AudioPlayer>();
            Damagers = unit.GetComponentsInChildren<Zombie_Damager>(true);
            foreach (Zombie_Damager d in Damagers)
            {
                d.SetOwner(Agent);
            }
            if (Damagers.Length == 0)
            {
                Debug.LogWarning(LogPrefix + unit.name + " has no Zombie_Damager and cannot bite");
            }
            Init();
        }

        /// <summary>
        /// Fresh life after a (re)spawn: no target, no meal, full speed; an arena unit hunts at once.
        /// </summary>
        public void Init()
        {
            Agent.CurrentTarget = null;
            Agent.EatTarget = null;
            StartHealth = Mathf.Max(Agent.Health, 1);
            Eating = false;
            BiteTimer = 0;
            ThinkTimer = Random.Range(0f, Brain.ThinkInterval);
            SoundTimer = Random.Range(0f, Brain.GroanMax);
            if (Nav != null)
            {
                Nav.enabled = true;
            }
            Destination = Unit.transform.position;
            SetState(AIUnitState.Sleep);
            if (Agent.ArenaMode)
            {
                Hunt();
            }
        }

        /// <summary>
        /// Sends the unit to its EatTarget.
        /// </summary>
        public void SetEat()
        {
            if (State == AIUnitState.Dead || State == AIUnitState.Crawl || Agent.EatTarget == null)
            {
                return;
            }
            SetState(AIUnitState.Eat);
        }

        public bool isIdle
        {
            get { return State == AIUnitState.Sleep || State == AIUnitState.Walk; }
        }

        public bool isActive
        {
            get { return Unit != null && Unit.activeInHierarchy && State != AIUnitState.Dead; }
        }

        private void SetState(AIUnitState state)
        {
            State = state;
            Eating = false;
            if (Nav != null)
            {
                Nav.speed = state == AIUnitState.Crawl ? Brain.CrawlSpeed : state == AIUnitState.Chase ? Brain.RunSpeed : Brain.WalkSpeed;
                Nav.stoppingDistance = (state == AIUnitState.Chase || state == AIUnitState.Crawl) ? Brain.StopDistance : 0.5f;
            }
            if (Anim != null)
            {
                Anim.SetBool("Walk", state == AIUnitState.Walk || state == AIUnitState.Eat);
                Anim.SetBool("Run", state == AIUnitState.Chase);
                Anim.SetBool("Crawl", state == AIUnitState.Crawl);
                Anim.SetBool("Eat", false);
            }
        }

        /// <summary>
        /// Goes after the player, unless a barricade in the way is still standing; rages.
        /// </summary>
        public void Hunt()
        {
            if (!Alive(Agent.CurrentTarget))
            {
                Agent.CurrentTarget = Brain.Human;
            }
            Agent.EatTarget = null;
            if (State != AIUnitState.Chase && State != AIUnitState.Crawl)
            {
                SetState(AIUnitState.Chase);
                Play("rage");
            }
        }

        public void WalkTo(Vector3 position)
        {
            Destination = position;
            SetState(AIUnitState.Walk);
            MoveTo(position);
        }

        public void Play(string key)
        {
            if (Audio != null && Audio.ClipNamed.Exists(c => c.name.Contains(key)))
            {
                Audio.PlaySoundRandomFiltered(key);
            }
        }

        public void Update(float deltaTime)
        {
            if (Unit == null || !Unit.activeInHierarchy || State == AIUnitState.Dead)
            {
                return;
            }
            if (Agent.Health <= 0)
            {
                Die();
                return;
            }
            BiteTimer -= deltaTime;
            SoundTimer -= deltaTime;
            ThinkTimer -= deltaTime;
            if (SoundTimer <= 0)
            {
                SoundTimer = Random.Range(Brain.GroanMin, Brain.GroanMax);
                Play(State == AIUnitState.Chase || State == AIUnitState.Crawl ? "rage" : "idle");
            }
            if (ThinkTimer > 0)
            {
                return;
            }
            ThinkTimer = Brain.ThinkInterval;
            Think();
        }

        private void Die()
        {
            SetState(AIUnitState.Dead);
            Agent.CurrentTarget = null;
            Agent.EatTarget = null;
            if (Nav != null)
            {
                Nav.enabled = false;
            }
            if (Anim != null)
            {
                Anim.SetTrigger("Die");
            }
            Play("death");
        }

        private void Think()
        {
            if (State != AIUnitState.Crawl && Agent.Health <= StartHealth * Brain.CrawlHealth)
            {
                SetState(AIUnitState.Crawl);
                Play("rage");
            }
            GameObject player = Brain.PlayerAlive() ? Brain.Human : null;
            if (Agent.CurrentTarget != null && !Alive(Agent.CurrentTarget))
            {
                Agent.CurrentTarget = null;
            }
            // A barricade the unit walked into, the player noticed, or arena mode starts a chase.
            if (State != AIUnitState.Chase && State != AIUnitState.Crawl)
            {
                if (player != null && (Agent.ArenaMode || Notices(player)))
                {
                    Hunt();
                }
                else if (Agent.CurrentTarget != null && State != AIUnitState.Eat)
                {
                    Hunt();
                }
                else if (isIdle && Agent.EatTarget == null)
                {
                    GameObject prey = Brain.VisiblePrey(this);
                    if (prey != null)
                    {
                        Agent.EatTarget = prey;
                        SetEat();
                    }
                }
            }

            switch (State)
            {
                case AIUnitState.Sleep:
                    Stop();
                    break;
                case AIUnitState.Walk:
                    if (FlatDistance(Destination) <= 1.0f)
                    {
                        SetState(AIUnitState.Sleep);
                        Stop();
                    }
                    else
                    {
                        MoveTo(Destination);
                    }
                    break;
                case AIUnitState.Eat:
                    EatStep();
                    break;
                case AIUnitState.Chase:
                case AIUnitState.Crawl:
                    ChaseStep(player);
                    break;
            }
        }

        private void ChaseStep(GameObject player)
        {
            GameObject target = Agent.CurrentTarget;
            if (target == null)
            {
                target = player;
                Agent.CurrentTarget = player;
            }
            if (target == null)
            {
                // The player is dead or gone: a runner walks to where it was, a crawler stays.
                if (State == AIUnitState.Chase)
                {
                    WalkTo(Brain.Human != null ? Brain.Human.transform.position : Unit.transform.position);
                }
                else
                {
                    Stop();
                }
                return;
            }
            float distance = FlatDistance(target.transform.position);
            if (target == player && State == AIUnitState.Chase && !Agent.ArenaMode && distance > Brain.LoseDistance)
            {
                Agent.CurrentTarget = null;
                WalkTo(target.transform.position);
                return;
            }
            if (distance <= Brain.AttackDistance || (target != player && Touches(target)))
            {
                Stop();
                Face(target.transform.position);
                if (BiteTimer <= 0)
                {
                    BiteTimer = Brain.BiteInterval;
                    Bite();
                }
            }
            else
            {
                MoveTo(target.transform.position);
            }
        }

        /// <summary>
        /// The attack animation plays and the first biting collider that reaches deals the bite.
        /// </summary>
        private void Bite()
        {
            if (Anim != null)
            {
                Anim.SetTrigger("Attack");
            }
            foreach (Zombie_Damager d in Damagers)
            {
                if (d.gameObject.activeInHierarchy && d.Bite())
                {
                    return;
                }
            }
        }

        private void EatStep()
        {
            GameObject food = Agent.EatTarget;
            if (food == null || !food.activeInHierarchy)
            {
                Agent.EatTarget = null;
                SetState(AIUnitState.Sleep);
                return;
            }
            if (FlatDistance(food.transform.position) > Brain.EatDistance)
            {
                MoveTo(food.transform.position);
                return;
            }
            Stop();
            Face(food.transform.position);
            if (!Eating)
            {
                Eating = true;
                if (Anim != null)
                {
                    Anim.SetBool("Walk", false);
                    Anim.SetBool("Eat", true);
                }
            }
            if (BiteTimer <= 0)
            {
                BiteTimer = Brain.BiteInterval;
                // A living bystander dies at the first bite (its TakeDamage is lethal).
                AI_Agent prey = food.GetComponentInParent<AI_Agent>();
                if (prey != null && prey.Health > 0)
                {
                    prey.TakeDamage(Damagers.Length > 0 ? Damagers[0].Damage : 10);
                }
            }
        }

        /// <summary>
        /// Hears the player near, or sees it ahead within sight distance with nothing in between.
        /// </summary>
        public bool Notices(GameObject target)
        {
            float distance = FlatDistance(target.transform.position);
            if (distance <= Brain.HearDistance)
            {
                return true;
            }
            return Sees(target, distance);
        }

        public bool Sees(GameObject target, float distance)
        {
            if (distance > Brain.SightDistance)
            {
                return false;
            }
            Vector3 to = target.transform.position - Unit.transform.position;
            to.y = 0;
            if (Vector3.Dot(Unit.transform.forward, to.normalized) < Brain.SightCos)
            {
                return false;
            }
            Vector3 eye = Unit.transform.position + Vector3.up * Brain.EyeHeight;
            Vector3 look = target.transform.position - eye;
            RaycastHit hit;
            if (!Physics.Raycast(eye, look, out hit, look.magnitude))
            {
                return true;
            }
            if (hit.collider.CompareTag("Player"))
            {
                return target == Brain.Human;
            }
            AI_Agent a = hit.collider.GetComponentInParent<AI_Agent>();
            return a != null && (a.gameObject == target || a == target.GetComponentInParent<AI_Agent>());
        }

        /// <summary>
        /// A wide target (a barricade) counts as in reach when one of its colliders is near.
        /// </summary>
        private bool Touches(GameObject target)
        {
            AI_Agent t = target.GetComponent<AI_Agent>();
            foreach (Collider c in Physics.OverlapSphere(Unit.transform.position + Vector3.up, Brain.AttackDistance))
            {
                if (!c.isTrigger && (c.gameObject == target || (t != null && c.GetComponentInParent<AI_Agent>() == t)))
                {
                    return true;
                }
            }
            return false;
        }

        public float FlatDistance(Vector3 position)
        {
            Vector3 d = position - Unit.transform.position;
            d.y = 0;
            return d.magnitude;
        }

        /// <summary>
        /// The destination is kept at the unit's own height (the player's is its camera's): the
        /// agent walks the ground.
        /// </summary>
        private void MoveTo(Vector3 position)
        {
            position.y = Unit.transform.position.y;
            if (Nav != null && Nav.enabled)
            {
                Nav.SetDestination(position);
            }
            Face(position);
        }

        private void Stop()
        {
            if (Nav != null && Nav.enabled)
            {
                Nav.ResetPath();
            }
        }

        private void Face(Vector3 position)
        {
            Vector3 d = position - Unit.transform.position;
            d.y = 0;
            if (d.sqrMagnitude > 0.01f)
            {
                Unit.transform.rotation = Quaternion.LookRotation(d);
            }
        }

        /// <summary>
        /// A target counts while it is active and, if it has health, alive.
        /// </summary>
        private static bool Alive(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            AI_Agent a = target.GetComponent<AI_Agent>();
            return a == null || a.Health > 0;
        }
    }

    void Awake()
    {
        InitOnAwake();
    }

    protected override void InitOnAwake()
    {
        Debug.Log(LogPrefix + "Ready");
    }

    void Update()
    {
        float dt = Time.deltaTime;
        for (int i = 0; i < AIUnits.Count; i++)
        {
            AIUnits[i].Update(dt);
        }
    }

    /// <summary>
    /// Registers a pooled enemy once; its index stays its slot for every later spawn.
    /// </summary>
    public int RegisterEnemyUnit(GameObject unit)
    {
        AIUnits.Add(new AIUnit(this, unit));
        Debug.Log(LogPrefix + "Enemy " + unit.name + " registered as " + (AIUnits.Count - 1));
        return AIUnits.Count - 1;
    }

    public void RegisterNeutralUnit(GameObject unit)
    {
        if (!Neutrals.Contains(unit))
        {
            Neutrals.Add(unit);
        }
    }

    public void RegisterHuman(GameObject human)
    {
        Human = human;
        HumanAgent = human.GetComponent<AI_Agent>();
        Debug.Log(LogPrefix + "Human " + human.name + " registered");
    }

    /// <summary>
    /// Takes any registered target off: a bystander, or the player.
    /// </summary>
    public void RemoveNeutralUnit(GameObject unit)
    {
        Neutrals.Remove(unit);
        if (Human == unit)
        {
            Human = null;
            HumanAgent = null;
        }
    }

    /// <summary>
    /// A noise: sleeping or walking units within the radius go to look.
    /// </summary>
    public void AddBeacon(Vector3 position, float radius)
    {
        foreach (AIUnit u in AIUnits)
        {
            if (u.isActive && u.isIdle && u.FlatDistance(position) <= radius)
            {
                u.WalkTo(position);
            }
        }
    }

    /// <summary>
    /// Arena: every unit hunts the player from now on.
    /// </summary>
    public void Arena()
    {
        Debug.Log(LogPrefix + "Arena");
        foreach (AIUnit u in AIUnits)
        {
            if (u.Unit == null)
            {
                continue;
            }
            u.Unit.GetComponent<AI_Agent>().ArenaMode = true;
            if (u.isActive)
            {
                u.Hunt();
            }
        }
    }

    /// <summary>
    /// A unit was shot: it groans from the hit and goes for the player.
    /// </summary>
    public void Alert(GameObject unit)
    {
        AIUnit u = AIUnits.Find(query => query.Unit == unit);
        if (u != null && u.isActive)
        {
            u.Play("shot");
            u.Hunt();
        }
    }

    /// <summary>
    /// A fresh body: idle units near it without a meal go to eat it.
    /// </summary>
    public void CallToEat(GameObject food)
    {
        foreach (AIUnit u in AIUnits)
        {
            AI_Agent a = u.isActive ? u.Unit.GetComponent<AI_Agent>() : null;
            if (a != null && u.isIdle && a.EatTarget == null && u.FlatDistance(food.transform.position) <= EatCallRadius)
            {
                a.EatTarget = food;
                u.SetEat();
            }
        }
    }

    public bool PlayerAlive()
    {
        return Human != null && Human.activeInHierarchy && (HumanAgent == null || HumanAgent.Health > 0);
    }

    /// <summary>
    /// The root bone of a living bystander the unit sees, if any.
    /// </summary>
    private GameObject VisiblePrey(AIUnit unit)
    {
        Neutrals.RemoveAll(query => query == null);
        foreach (GameObject n in Neutrals)
        {
            AI_Agent a = n.GetComponent<AI_Agent>();
            if (!n.activeInHierarchy || a == null || a.Health <= 0)
            {
                continue;
            }
            GameObject body = a.root_bone != null ? a.root_bone : n;
            if (unit.Sees(body, unit.FlatDistance(body.transform.position)))
            {
                return body;
            }
        }
        return null;
    }
}
