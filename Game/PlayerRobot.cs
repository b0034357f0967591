/*
 * Drives the seated player robot's animator. At Start it snaps the robot to seated and swaps four
 * gun clips into an AnimatorOverrideController built over the current controller. SetAnimationBool
 * forwards single animator flags and records the matching GunState. ApplyGunState and the static
 * ApplyGunStateToAnimator instead rebuild all four flags from one state and jump straight to the
 * matching animator state. Update keeps a marker transform near the head for the camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerRobot : MonoBehaviour
{
    /// <summary>
    /// The order matters: ApplyGunStateToAnimator uses &gt;= comparisons, so each value switches on
    /// the flags of the earlier ones up to Take.
    /// </summary>
    public enum GunState
    {
        None,
        Offer,
        Take,
        PointSelf,
        PointRed
    }

    [SerializeField]
    private RobotAnimation m_RobotAnimation;
    [SerializeField]
    private Transform m_HeadTransform;
    [SerializeField]
    private Transform m_MarkerTransform;

    [SerializeField]
    private AnimationClip m_SeatedToOfferGun;
    [SerializeField]
    private AnimationClip m_OfferGun;
    [SerializeField]
    private AnimationClip m_TakeGun;
    [SerializeField]
    private AnimationClip m_AfterTakeGun;
    private AnimatorOverrideController m_OverrideController;

    private GunState m_GunState;

    private void Start()
    {
        m_RobotAnimation.SnapToSeated();
        m_RobotAnimation.SetSeated(true);
        SetupAnimationOverrides();
    }

    private void Update()
    {
        // The marker moves only once it is more than 0.5 units from the head, since 0.25 is
        // compared against the squared distance.
        if ((m_HeadTransform.position - m_MarkerTransform.position).sqrMagnitude > 0.25f)
        {
            m_MarkerTransform.position = m_HeadTransform.position;
        }
    }

    // this is used for non-accumulated animation states such as point self vs. point red
    public void SetAnimationBool(string _field, bool _value)
    {
        m_RobotAnimation.SetBool(_field, _value);
        // Only setting a flag to true changes m_GunState. Clearing a flag leaves the last state,
        // and names outside the four cases are forwarded without updating it.
        if (_value)
        {
            switch (_field)
            {
                case "Offer":
                    m_GunState = GunState.Offer;
                    break;
                case "Take":
                    m_GunState = GunState.Take;
                    break;
                case "PointSelf":
                    m_GunState = GunState.PointSelf;
                    break;
                case "PointRed":
                    m_GunState = GunState.PointRed;
                    break;
            }
        }
    }

    public GunState GetGunState()
    {
        return m_GunState;
    }

    // call from station to match prior state
    public void ApplyGunState(GunState _state)
    {
        // Passing false keeps PointSelf and PointRed from being capped to Take.
        ApplyGunStateToAnimator(m_RobotAnimation.GetAnimator(), _state, false);
        m_GunState = _state;
    }

    public RobotAnimation GetRobotAnimation()
    {
        return m_RobotAnimation;
    }

    // used for camera target
    public Transform GetMarkerTransform()
    {
        m_MarkerTransform.position = m_HeadTransform.position;
        return m_MarkerTransform;
    }

    private void SetupAnimationOverrides()
    {
        Animator animator = m_RobotAnimation.GetAnimator();
        // Wrapping the existing controller lets the named clips be swapped while its states and
        // transitions stay as they are.
        m_OverrideController = new AnimatorOverrideController(animator.runtimeAnimatorController);
        animator.runtimeAnimatorController = m_OverrideController;

        var overrides = new List<KeyValuePair<AnimationClip, AnimationClip>>();

        overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(m_OverrideController["GunSeatedToOffer"], m_SeatedToOfferGun));
        overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(m_OverrideController["GunOffer"], m_OfferGun));
        overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(m_OverrideController["GunTake"], m_TakeGun));
        overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(m_OverrideController["GunAfterTake"], m_AfterTakeGun));

        m_OverrideController.ApplyOverrides(overrides);
    }

    public static void ApplyGunStateToAnimator(Animator _animator, GunState _state, bool _robot)
    {
        // For a robot, states past Take are capped, so PointSelf or PointRed plays as Take.
        if(_robot && _state > GunState.Take)
        {
            _state = GunState.Take;
        }

        // For PointRed this sets Offer, Take and PointRed true and PointSelf false. For PointSelf
        // it sets Offer, Take and PointSelf true and PointRed false.
        _animator.SetBool("Offer", _state >= GunState.Offer);
        _animator.SetBool("Take", _state >= GunState.Take);
        _animator.SetBool("PointSelf", _state == GunState.PointSelf);
        _animator.SetBool("PointRed", _state >= GunState.PointRed);

        // Play jumps straight to the named state rather than waiting on transitions, and None
        // plays nothing.
        switch (_state)
        {
            case GunState.None:
                break;
            case GunState.Offer:
                _animator.Play("Offer");
                break;
            case GunState.Take:
                _animator.Play("AfterTake");
                break;
            case GunState.PointSelf:
                _animator.Play("PointedAtSelf");
                break;
            case GunState.PointRed:
                _animator.Play("PointedAtRed");
                break;
        }
    }
}
