using UnityEngine;

/// <summary>
/// Drives the balance text's Animator when balance is lost or gained.
/// </summary>
public class BalancetextAnimator : MonoBehaviour
{
    [SerializeField]
    private Animator animator;

    public void StartHitAnimation()
    {
        animator.SetTrigger("hit");
    }
    public void StartGainAnimation()
    {
        animator.SetTrigger("gain");
    }
}
