/*
 * Drives an enemy through a timed state machine: Update counts down the current action's timer and
 * switches on the action, and ChangeAction sets the new action, its timer and the matching
 * animator parameters and sounds. While wandering it sphere-casts forward for a visible player,
 * and a sighting leads to Aim, then an attack, a dash or a walk, an attack window with the weapon
 * active, a short lunge, and rest. Movement helpers probe ahead and break off into LookAround near
 * obstacles. Subclasses tune it through CanAim, CanDash and AttackMoveSpeed.
 */
using UnityEngine;

public class Enemy : Entity
{
    /// <summary>
    /// Numeric order matters: CanAim accepts only values below Aim, and ChangeRandomIdleAction
    /// casts the integers 0 to 2 straight to Idle, MoveAround and LookAround.
    /// </summary>
    protected enum AiAction
    {
        Idle = 0,
        MoveAround = 1,
        LookAround = 2,
        Aim = 3,
        MoveToTarget = 4,
        Dash = 5,
        BeginAttack = 6,
        Attacking = 7,
        PostAttackDash = 8,
        Rest = 9,
        Stagger = 10
    }

    public float IdleChangeDuration = 2;
    public float TurnSpeed = 60;
    public float AimDuration = 1.5f;
    public float MoveSpeed = 1;
    public float DashSpeed = 10;
    public float DashDuration = 1.5f;
    public float AttackDuration = 0.125f;

    public float StaggerDuration = 0.5f;

    public LayerMask TargetLayers;
    public LayerMask ObstacleLayers;

    [Space]
    public float EyeHeight = 1.2f;
    public float LineOfSightWidth = 0.25f;
    public float ObstacleAvoidanceBuffer = 1.5f;

    [Space]
    public Animator animator;

    /// <summary>
    /// Seconds left in the current action; a negative value, such as the default -1 from
    /// ChangeAction, counts as complete and is not counted down further.
    /// </summary>
    private float CurrentActionTimeRemaining = -1;
    private AiAction CurrentAiAction;

    private bool TurnClockwise;

    protected Player Target;

    /// <summary>
    /// Angular velocity that SmoothDampAngle carries from frame to frame in UpdateAiming.
    /// </summary>
    private float CurrentTurnSpeed;

    /// <summary>
    /// When set, the weapon is not activated and the movement, looking and aiming helpers return
    /// without acting, while the state machine still runs.
    /// </summary>
    public bool DebugNoMove;

    const string ChargingAnimStr = "Charging";
    const string IdleAnimStr = "Idle";
    const string DashAnimStr = "Dash";
    const string AttackAnimStr = "Attack";
    const string AttackQuadrantAnimStr = "AttackQuadrant";
    const string BlendAnimStr = "Blend";

    int ChargingAnimHash;
    int IdleAnimHash;
    int DashAnimHash;
    int AttackAnimHash;
    int AttackQuadrantAnimHash;
    int BlendAnimHash;

    public override EntityType EntityType => EntityType.Enemy;

    public override bool CanDamage(Entity TargetEntity)
    {
        return TargetEntity.EntityType == EntityType.Player;
    }

    /// <summary>
    /// The hashes must be set before ChangeAction runs, since it passes them to the animator; the
    /// first Idle lasts IdleChangeDuration randomized by ±25%.
    /// </summary>
    protected override void Awake()
    {
        IdleAnimHash = Animator.StringToHash(IdleAnimStr);
        ChargingAnimHash = Animator.StringToHash(ChargingAnimStr);
        DashAnimHash = Animator.StringToHash(DashAnimStr);
        AttackAnimHash = Animator.StringToHash(AttackAnimStr);
        AttackQuadrantAnimHash = Animator.StringToHash(AttackQuadrantAnimStr);
        BlendAnimHash = Animator.StringToHash(BlendAnimStr);

        LevelController.RegisterEnemy(this);
        base.Awake();
        ChangeAction(AiAction.Idle, GetRandomDuration(IdleChangeDuration));
    }

    protected override void OnDestroy()
    {
        LevelController.UnregisterEnemy(this);
    }

    protected override void Update()
    {
        // Nothing runs, not even the timer, while the level is not in progress or after death, so
        // a dead enemy stays frozen in place.
        if (!LevelController.InProgress || IsDead)
            return;

        if (CurrentActionTimeRemaining >= 0)
        {
            CurrentActionTimeRemaining -= Time.deltaTime;
        }

        switch (CurrentAiAction)
        {
            case AiAction.Idle:
                if (IsActionComplete)
                {
                    // Leaving Idle never picks Idle again, so the enemy moves or looks next.
                    ChangeRandomIdleAction(false);
                }
                else
                {
                    ScanForTarget();
                }
                break;
            case AiAction.MoveAround:
                if (IsActionComplete)
                {
                    ChangeRandomIdleAction();
                }
                else
                {
                    ScanForTarget();
                    UpdateMovement(MoveSpeed);
                }
                break;
            case AiAction.LookAround:
                if (IsActionComplete)
                {
                    ChangeRandomIdleAction();
                }
                else
                {
                    ScanForTarget();
                    UpdateLooking();
                }
                break;
            case AiAction.Aim:
                if (IsActionComplete)
                {
                    // Attack reach is the distance lunged during the attack window plus the
                    // weapon's reach: AttackMoveSpeed 2, AttackDuration 0.125 and reach 1 give
                    // 1.25, compared squared against 1.5625 to avoid a square root.
                    Vector3 MoveToTargetVector = transform.position - Target.transform.position;

                    float DashToDistance = AttackMoveSpeed * AttackDuration + Weapon.reach;
                    bool InDashToRange = MoveToTargetVector.sqrMagnitude < (DashToDistance * DashToDistance);

                    if (InDashToRange)
                    {
                        ChangeAction(AiAction.BeginAttack);
                    }
                    else if (CanDash)
                    {
                        float dist = (Target.transform.position - transform.position).magnitude; 
                        // Dash time aims to stop about 2 units short of the target: distance 12
                        // and DashSpeed 10 give 1.0 s, which is then capped at a randomized
                        // DashDuration (1.125 to 1.875 s for 1.5).
                        float t = Mathf.Clamp(dist - 2, 0, float.MaxValue) / DashSpeed;

                        ChangeAction(AiAction.Dash, Mathf.Clamp(t, 0, GetRandomDuration(DashDuration)));
                    }
                    else
                    {
                        // just go get them goddammit 
                        ChangeAction(AiAction.MoveToTarget, GetRandomDuration(DashDuration));
                    }
                }
                else
                {
                    UpdateAiming();
                }
                break;
            // This state has no timeout check; it walks until the target is within attack reach,
            // unless UpdateMovement breaks off into LookAround at an obstacle.
            case AiAction.MoveToTarget:
                {
                    Vector3 MoveToTargetVector = transform.position - Target.transform.position;

                    float DashToDistance = AttackMoveSpeed * AttackDuration + Weapon.reach;
                    bool InDashToRange = MoveToTargetVector.sqrMagnitude < (DashToDistance * DashToDistance);

                    if (InDashToRange)
                    {
                        ChangeAction(AiAction.BeginAttack);
                    }
                    else
                    {
                        UpdateMovement(MoveSpeed);
                    }
                }
                break;
            case AiAction.Dash:
                // The stop sound pairs with the EnemyDash event that ChangeAction posts on
                // entering Dash.
                if (IsActionComplete)
                {
                    ChangeAction(AiAction.BeginAttack);
                    AkSoundEngine.PostEvent("StopEnemyDash", gameObject);
                }
                else
                {
                    UpdateAiming();
                    UpdateMovement(DashSpeed);
                }
                break;
            // Lasts a single frame: the weapon is activated and Attacking starts with
            // AttackDuration as its timer.
            case AiAction.BeginAttack:
                {
                    if (!DebugNoMove)
                    {
                        Weapon.Activate();
                    }

                    ChangeAction(AiAction.Attacking, AttackDuration);
                    UpdateAiming();
                    UpdateMovement(AttackMoveSpeed);
                    break;
                }
            case AiAction.Attacking:
                if (IsActionComplete)
                {
                    // With the target cleared, UpdateAiming below does nothing, so the lunge in
                    // this frame goes straight ahead.
                    Target= null;
                    Weapon.Deactivate();

                    // For DashDuration 1.5 this draws from 0.15 to 0.6, which GetRandomDuration
                    // then spreads to about 0.11 to 0.75 s.
                    float PostAttackDashDuration = Mathf.Clamp(Random.Range(0.15f, DashDuration * 0.4f), 0, float.MaxValue);
                    Debug.Log($"post attack dash {PostAttackDashDuration} s");
                    ChangeAction(AiAction.PostAttackDash, GetRandomDuration(PostAttackDashDuration));
                }
                UpdateAiming();
                UpdateMovement(AttackMoveSpeed);
                break;
            case AiAction.PostAttackDash:
                if (IsActionComplete)
                    {
                    ChangeAction(AiAction.Rest, GetRandomDuration(IdleChangeDuration));
                }
                else
                {
                    UpdateMovement(AttackMoveSpeed);
                }
                break;
            case AiAction.Rest:
                if (IsActionComplete)
                {
                    ChangeRandomIdleAction();
                }
                break;
            case AiAction.Stagger:
                // The Aim timer here is -1, so the next frame already chooses between attacking,
                // dashing and walking toward the current target.
                if (IsActionComplete)
                {
                    ChangeAction(AiAction.Aim);
                }
                else
                {
                    UpdateMovementBackward(MoveSpeed);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Looks along the enemy's facing from eye height: a sphere cast over TargetLayers must hit a
    /// collider under a Player, and a second cast over ObstacleLayers up to that hit distance must
    /// find nothing in between.
    /// </summary>
    private void ScanForTarget()
    {
        Vector3 RayOrigin = transform.position + Vector3.up * EyeHeight;

        Debug.DrawLine(RayOrigin, RayOrigin + transform.forward * 5);

        RaycastHit Hit;
        // CanAim short-circuits the cast, so a target is picked only while idling, moving around
        // or looking around.
        bool IsHit = CanAim && Physics.SphereCast(RayOrigin, LineOfSightWidth, transform.forward, out Hit, float.MaxValue, TargetLayers, QueryTriggerInteraction.Ignore);

        if (IsHit)
        {
            var HitPlayer = Hit.transform.GetComponentInParent<Player>();

            if (HitPlayer == null)
            {
                return;
            }

            bool Blocked = Physics.SphereCast(RayOrigin, LineOfSightWidth, transform.forward, out Hit, Hit.distance, ObstacleLayers, QueryTriggerInteraction.Ignore);

            if (Blocked)
            {
                return;
            }

            Target = HitPlayer;
            ChangeAction(AiAction.Aim, GetRandomDuration(AimDuration));
        }
    }

    private bool IsActionComplete => CurrentActionTimeRemaining <= 0;

    protected virtual bool CanAim => CurrentAiAction < AiAction.Aim;
    protected virtual bool CanDash => false;
    protected virtual float AttackMoveSpeed => MoveSpeed;

    /// <summary>
    /// A Duration of -1 makes the new action complete at once; states that wait on their timer need
    /// a positive one.
    /// </summary>
    protected void ChangeAction(AiAction NewAction, float Duration = -1)
    {
        Debug.Log($"{this} : {NewAction}");
        CurrentAiAction = NewAction;
        CurrentActionTimeRemaining = Duration;

        switch (NewAction)
        {
            case AiAction.Idle:
                // Blend is set to 0 for stationary states and 1 for walking states before the Idle
                // trigger fires.
                animator.SetFloat(BlendAnimHash, 0);
                animator.SetTrigger(IdleAnimHash);
                break;
            case AiAction.MoveAround:
                animator.SetFloat(BlendAnimHash, 1);
                animator.SetTrigger(IdleAnimHash);
                break;
            case AiAction.LookAround:
                animator.SetFloat(BlendAnimHash, 0);
                animator.SetTrigger(IdleAnimHash);
                break;
            case AiAction.Aim:
                animator.SetTrigger(ChargingAnimHash);
                break;
            case AiAction.MoveToTarget:
                animator.SetFloat(BlendAnimHash, 1);
                animator.SetTrigger(IdleAnimHash);
                break;
            case AiAction.Dash:
                animator.SetTrigger(DashAnimHash);
                AkSoundEngine.PostEvent("EnemyDash", gameObject);
                break;
            case AiAction.BeginAttack:
                animator.SetTrigger(AttackAnimHash);
                animator.SetInteger(AttackQuadrantAnimHash, 0);
                break;
            case AiAction.Attacking:
                AkSoundEngine.PostEvent("EnemySwordSwing", gameObject);
                break;
            case AiAction.PostAttackDash:
                animator.SetTrigger(DashAnimHash);
                break;
            case AiAction.Rest:
                animator.SetFloat(BlendAnimHash, 0);
                animator.SetTrigger(IdleAnimHash);
                break;
            case AiAction.Stagger:
                animator.SetFloat(BlendAnimHash, 0);
                animator.SetTrigger(IdleAnimHash);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns a value between 75% and 125% of SetDuration by default; 2 gives 1.5 to 2.5.
    /// </summary>
    protected float GetRandomDuration(float SetDuration, float MinPercent = 0.75f, float MaxPercent = 1.25f)
    {
        return Random.Range(SetDuration * MinPercent, SetDuration * MaxPercent);
    }

    private void ChangeRandomIdleAction(bool CanIdle = true)
    {
        ChangeRandomDirection();

        // Integer Random.Range excludes its maximum, so this yields 0 to 2, or 1 to 2 when CanIdle
        // is false.
        AiAction NewAction = (AiAction)Random.Range(CanIdle? 0 : 1, 3);
        ChangeAction(NewAction, GetRandomDuration(IdleChangeDuration));
    }

    private void ChangeRandomDirection()
    {
        // The integer range excludes 99999, giving 50000 even values against 49999 odd ones, so
        // clockwise comes up very slightly more often.
        TurnClockwise = Random.Range(0,99999) % 2 == 0;
    }

    protected virtual void UpdateMovement(float Speed)
    {
        if (DebugNoMove)
        {
            return;
        }

        // Speed is in units per second, so the probe below reaches exactly one second of travel.
        Vector3 Distance = Vector3.forward * Speed;

        RaycastHit Hit;
        if (Physics.SphereCast(transform.position + Vector3.up, 0.5f, transform.forward, out Hit, Speed, ObstacleLayers, QueryTriggerInteraction.Ignore))
        {
            // Moving at the hit distance per second slows the enemy as it nears an obstacle: Speed
            // 10 with an obstacle 4 units ahead gives 4 units per second.
            Distance = Vector3.forward * Hit.distance;

            // Too close: turn in place instead of moving. This replaces the current action, so it
            // also breaks off a dash or attack, with its sound and weapon.
            if(Hit.distance < ObstacleAvoidanceBuffer)
            {
                Weapon.Deactivate();
                if (CurrentAiAction == AiAction.Dash)
                {
                    AkSoundEngine.PostEvent("StopEnemyDash", gameObject);
                }
                ChangeAction(AiAction.LookAround, GetRandomDuration(IdleChangeDuration));
                return;
            }
        }
        transform.Translate(Distance * Time.deltaTime, Space.Self);
    }

    protected virtual void UpdateMovementBackward(float Speed)
    {
        if (DebugNoMove)
        {
            return;
        }

        Vector3 Distance = -Vector3.forward * Speed;

        RaycastHit Hit;
        // Mirrors UpdateMovement backward, but breaking off here leaves the weapon and sounds as
        // they are.
        if (Physics.SphereCast(transform.position + Vector3.up, 0.5f, -transform.forward, out Hit, Speed, ObstacleLayers, QueryTriggerInteraction.Ignore))
        {
            Distance = -Vector3.forward * Hit.distance;

            if (Hit.distance < ObstacleAvoidanceBuffer)
            {
                ChangeAction(AiAction.LookAround, GetRandomDuration(IdleChangeDuration));
                return;
            }
        }
        transform.Translate(Distance * Time.deltaTime, Space.Self);
    }


    protected virtual void UpdateLooking()
    {
        if (DebugNoMove)
        {
            return;
        }

        // TurnSpeed is in degrees per second, with the sign taken from ChangeRandomDirection.
        transform.Rotate(0, TurnSpeed * Time.deltaTime * (TurnClockwise? 1 : -1), 0, Space.Self);
    }

    protected virtual void UpdateAiming()
    {
        if (DebugNoMove)
        {
            return;
        }

        if (Target != null)
        {
            // Signed yaw from the facing to the target around the up axis; positive means the
            // target is to the right.
            float Angle = Vector3.SignedAngle(transform.forward, Target.transform.position - transform.position, Vector3.up);
            // The angle is damped toward zero with AimDuration as smoothing time and then used as
            // a turn rate in degrees per second, so the enemy turns faster the further off target
            // it is.
            Angle = Mathf.SmoothDampAngle(Angle, 0, ref CurrentTurnSpeed, AimDuration);
            transform.Rotate(0, Angle * Time.deltaTime, 0, Space.Self);
        }
    }

    /// <summary>
    /// Replaces the base parry sound with a stagger: the weapon is put away and the enemy backs off
    /// for StaggerDuration before aiming again.
    /// </summary>
    public override void Parry(Vector3 direction)
    {
        Weapon.Deactivate();
        ChangeAction(AiAction.Stagger, StaggerDuration);
        if (SparksSystem != null)
        {
            SparksSystem.transform.rotation = Quaternion.LookRotation(direction, Vector3.up);
            SparksSystem.Play(); // Play new VFX
        }
    }
}
