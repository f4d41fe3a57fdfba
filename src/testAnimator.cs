using UnityEngine;

/// <summary>
/// Drives the fighter's Animator: each call sets the parameter that starts or stops a clip.
/// </summary>
public class testAnimator : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    public void StartStun()
    {
        animator.SetBool("stunned", true);
    }
    public void StopStun()
    {
        animator.SetBool("stunned", false);
    }
    public void StartAttackChargeSpit()
    {
        animator.SetBool("chargingSpit", true);
    }
    public void StopAttackChargeSpit()
    {
        animator.SetBool("chargingSpit", false);
    }
    public void StartAttackSpit()
    {
        animator.SetBool("chargingSpit", false);
        animator.SetTrigger("spit");
    }

    // The headbutt and kick clips enable the hitbox and end with StopAttackHeadbutt or StopAttackKick.
    public void StartAttackHeadbutt()
    {
        animator.SetTrigger("headbutt");
    }
    public void StartAttackKick()
    {
        animator.SetTrigger("kick");
    }
}
