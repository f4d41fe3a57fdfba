/*
 * Melee hitbox under a fighter. On each enable it finds the parent llamaCombat and rearms, then
 * deals damage times the owner's atkStat to a tagged fighter it touches.
 */
using UnityEngine;

public class attackHitbox : MonoBehaviour
{
    [SerializeField]
    private float damage;
    [SerializeField]
    private float recovery;
    [SerializeField]
    private bool _isActive;

    private llamaCombat thisLlamaCombat;

    private void OnEnable()
    {
        thisLlamaCombat = GetComponentInParent<llamaCombat>();

        _isActive = true;
    }

    // Damage!
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player1") || other.CompareTag("Player2"))
        {
            // _isActive allows one hit per enable, so repeated contacts deal damage only until the
            // object is disabled and enabled again.
            if (_isActive)
            {
                _isActive = false;
                other.GetComponent<llamaCombat>().GotHit(damage * thisLlamaCombat.atkStat);

                if (thisLlamaCombat._isRecovering)
                {
                    thisLlamaCombat._revenge = true;
                    thisLlamaCombat.balanceRecovery /= recovery;
                }
            }
        }
    }
}
