/*
 * Projectile spawned by llamaCombat.AttackSpit, which sets thisLlamaCombat straight after
 * Instantiate, before Start runs. It damages a tagged fighter it touches, and any trigger contact
 * removes it.
 */
using UnityEngine;

public class SpitBullet : MonoBehaviour
{
    [SerializeField]
    private Rigidbody2D rb;
    [SerializeField]
    private float horSpeed;
    [SerializeField]
    private float verSpeed;
    [SerializeField]
    private float attackDamage;
    [SerializeField]
    private float recovery;

    public llamaCombat thisLlamaCombat;

    private void Start()
    {
        // Velocity is set once from the spawn rotation, with verSpeed along local up and horSpeed
        // along local right.
        rb.velocity = transform.up * verSpeed + transform.right * horSpeed;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player1") || other.CompareTag("Player2"))
        {
            other.GetComponent<llamaCombat>().GotHit(attackDamage * thisLlamaCombat.atkStat);

            // A hit landed while the shooter is recovering counts as revenge. It divides
            // balanceRecovery by recovery, so a recovery of 2 halves the gain.
            if (thisLlamaCombat._isRecovering)
            {
                thisLlamaCombat._revenge = true;
                thisLlamaCombat.balanceRecovery /= recovery;
            }

            DestroySpit();
        }
        else
        {
            DestroySpit();
        }
    }

    void DestroySpit()
    {
        Destroy(gameObject, 0.1f);
    }
}
