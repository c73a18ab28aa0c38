using UnityEngine;

/// <summary>
/// Walks the player with the axes; holding Attack charges a dash that lasts as long as it was held.
/// The dash strikes with the weapon and records a combo: obstacles met head-on bounce it back,
/// glancing ones slide it along, and each hit counts.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public float MoveSpeed = 4;
    public float DashSpeed = 12;
    public float MaxChargeTime = 1;
    public float KnockBackDistance = 2;

    [Tooltip("Obstacles met within this angle of head-on bounce the dash back; others slide it along.")]
    public float BounceAngle = 30;

    public LayerMask ObstacleLayers;
    public FollowCam Camera;

    public bool isCharging;

    private Player Player;
    private float ChargeTime;
    private float DashTimeRemaining;

    private void Awake()
    {
        Player = GetComponent<Player>();
    }

    private void Update()
    {
        if (!LevelController.InProgress || Player.IsDead)
            return;

        if (DashTimeRemaining > 0)
        {
            UpdateDash();
            return;
        }

        Vector3 Direction = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
        if (Direction.sqrMagnitude > 0)
        {
            transform.rotation = Quaternion.LookRotation(Direction, Vector3.up);
            Move(Direction.normalized, MoveSpeed * Time.deltaTime, out _);
        }

        if (Input.GetButton("Attack"))
        {
            isCharging = true;
            ChargeTime = Mathf.Min(ChargeTime + Time.deltaTime, MaxChargeTime);
        }
        else if (isCharging)
        {
            isCharging = false;
            DashTimeRemaining = ChargeTime;
            ChargeTime = 0;
            Player.Weapon.Activate();
            ScoreManager.Instance.StartCombo();
        }
    }

    private void UpdateDash()
    {
        DashTimeRemaining -= Time.deltaTime;

        if (Move(transform.forward, DashSpeed * Time.deltaTime, out RaycastHit Hit))
        {
            if (Vector3.Angle(-transform.forward, Hit.normal) < BounceAngle)
            {
                transform.rotation = Quaternion.LookRotation(Vector3.Reflect(transform.forward, Hit.normal), Vector3.up);
                ScoreManager.Instance.BounceComboStep();
            }
            else
            {
                transform.rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(transform.forward, Hit.normal), Vector3.up);
                ScoreManager.Instance.SlideComboStep();
            }
        }

        if (DashTimeRemaining <= 0)
        {
            EndDash();
        }
    }

    private void EndDash()
    {
        DashTimeRemaining = 0;
        Player.Weapon.Deactivate();
        ScoreManager.Instance.EndCombo();
    }

    /// <summary>
    /// Moves up to Distance, stopping a skin's width short of the first obstacle on the way, so
    /// that the next cast still meets it.
    /// </summary>
    private bool Move(Vector3 Direction, float Distance, out RaycastHit Hit)
    {
        const float Skin = 0.01f;
        bool IsHit = Physics.SphereCast(transform.position + Vector3.up, 0.5f, Direction, out Hit, Distance + Skin, ObstacleLayers, QueryTriggerInteraction.Ignore);
        transform.position += Direction * (IsHit ? Mathf.Max(Hit.distance - Skin, 0) : Distance);
        return IsHit;
    }

    public void KnockBack(Vector3 direction)
    {
        if (DashTimeRemaining > 0)
        {
            EndDash();
        }

        Move(direction, KnockBackDistance, out _);
    }

    private void OnWeaponHit(Entity Target)
    {
        ScoreManager.Instance.HitComboStep();
        Camera.PlayHit();
    }
}
