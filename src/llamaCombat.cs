/*
 * Runs one fighter's combat: a 0..100 balance meter that hits lower, a recovery window after each
 * hit, three attacks, and their UI. Input System messages start attacks and mashing. attackHitbox
 * and SpitBullet call GotHit on the fighter they touch and set _revenge on their owner, which
 * Update turns into balance gains and revenge counts that BerserkPhase reads. StopAttackHeadbutt
 * and StopAttackKick reopen attacks and movement after a melee attack. Balance at 0 reports
 * playerIndex to PlayerManager.EndMatch.
 */
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;
using UnityEngine;

public class llamaCombat : MonoBehaviour
{
    [Header("Balance")]
    [SerializeField]
    public float balance;
    [SerializeField]
    public float balanceRecovery;
    [SerializeField]
    public bool _isRecovering;
    [SerializeField]
    public float recoveryTimer;
    [SerializeField]
    public float currentRecoveryTimer;
    [SerializeField]
    public float mashingTimer;
    [SerializeField]
    private float mashingValue;
    [SerializeField]
    private float balanceMultiplier;
    [SerializeField]
    public bool _revenge;
    [SerializeField]
    public int revengeCounter;

    [Header("Balance UI")]
    [SerializeField]
    private TextMeshProUGUI balanceText;
    [SerializeField]
    private Slider recoverySlider;
    [SerializeField]
    private GameObject recoveryMashButton;
    [SerializeField]
    private BalancetextAnimator balanceTextAnimator;
    [SerializeField]
    public Image[] revengeCounterArray;
    [HideInInspector]
    public Color revengeCounterColor;

    [Header("Attacks")]
    [SerializeField]
    private bool _canAttack;
    [SerializeField]
    private bool _isChargingSpit;
    [SerializeField]
    public float atkStat;
    [SerializeField]
    private float spitChargeTimer;
    [SerializeField]
    private float spitChargeLight;
    [SerializeField]
    private float spitChargeHeavy;
    [SerializeField]
    private Transform firePoint;
    [SerializeField]
    private GameObject spitBullet1;
    [SerializeField]
    private GameObject spitBullet2;
    

    [Header("Attacks UI")]
    [SerializeField]
    private Slider spitSlider;
    [SerializeField]
    private GameObject spitChargeLightNotch;
    [SerializeField]
    private GameObject spitChargeHeavyNotch;
    [SerializeField]
    private Color underThresholdColor;
    [SerializeField]
    private Color overThresholdColor;

    [Header("References")]
    [SerializeField]
    public SpriteRenderer sprite;
    [SerializeField]
    private testAnimator testAnimator;
    [SerializeField]
    private GameObject hitParticle;
    [SerializeField]
    private float particleTimer;
    [SerializeField]
    public LlamaStats stats;
    [SerializeField]
    public string statsReference;
    [SerializeField]
    public int playerIndex;

    // Start is called before the first frame update
    void Start()
    {
        _isRecovering = false;
        _canAttack = true;
        _isChargingSpit = false;
        if (spitChargeLightNotch != null && spitChargeHeavyNotch != null)
        {
            spitChargeLightNotch.GetComponent<Image>().color = underThresholdColor;
            spitChargeHeavyNotch.GetComponent<Image>().color = underThresholdColor;
        }

        recoverySlider.value = currentRecoveryTimer;
        // revengeCounterArray needs at least one Image here; its color is what BerserkPhase
        // restores.
        revengeCounterColor = revengeCounterArray[0].color;

        // Balance, atkStat and color all come from the asset found under statsReference in
        // Resources.
        stats = Resources.Load<LlamaStats>(statsReference);
        balance = stats.baseBalance;
        atkStat = stats.baseAtk;
        sprite.color = stats.color;

        // playerIndex follows the tag, so objects with other tags keep the inspector value.
        if (gameObject.tag == "Player1")
        {
            playerIndex = 1;
        }
        else if (gameObject.tag == "Player2")
        {
            playerIndex = 2;
        }
    }

    // Update is called once per frame
    void Update()
    {
        sprite.color = stats.color;

        // Recovering from hit
        if (_isRecovering && currentRecoveryTimer > 0)
        {
            recoverySlider.value = currentRecoveryTimer;

            currentRecoveryTimer -= Time.deltaTime;
            // The clamp stops at 0, so the next frame takes the branch that ends recovery.
            currentRecoveryTimer = Mathf.Clamp(currentRecoveryTimer, 0, 100);

            // With recoveryTimer 2 and mashingValue 0.5, six presses give 3 − 2 = 1, just enough
            // for the end bonus.
            mashingTimer -= Time.deltaTime;

            recoveryMashButton.SetActive(true);
            recoveryMashButton.GetComponent<Animator>().SetBool("mashing", true);

            if (_revenge)
            {
                // Cleared first so each revenge flag adds balanceRecovery only once.
                _revenge = false;

                balance += balanceRecovery;

                if (balance > 30 && revengeCounter < revengeCounterArray.Length)
                {
                    // Only revenge that leaves balance above 30 counts, up to one count per
                    // entry of revengeCounterArray.
                    revengeCounter += 1;
                    // revengeCounter - 1 is the index of the count just added, which turns that
                    // indicator red.
                    revengeCounterArray[revengeCounter - 1].color = Color.red;
                }

                balanceTextAnimator.StartGainAnimation();
            }
        }
        else if (_isRecovering && currentRecoveryTimer <= 0)
        {
            _isRecovering = false;

            recoveryMashButton.SetActive(false);
            recoveryMashButton.GetComponent<Animator>().SetBool("mashing", false);

            // The bonus is paid once, when recovery ends, and only if mashing outpaced the
            // countdown.
            if (mashingTimer >= 1)
            {
                balance += balanceRecovery;
                balanceTextAnimator.StartGainAnimation();
            }
        }

        // Detect knockout
        if (balance <= 0)
        {
            // Balance is clamped at 0 below, so this check fires again on later frames while
            // balance stays at 0.
            _isRecovering = false;
            GameObject.FindWithTag("PlayerManager").GetComponent<PlayerManager>().EndMatch(playerIndex);
        }

        // Controls balance multiplier
        SetBalanceMultiplier();

        // Balance UI
        balance = Mathf.Clamp(balance, 0, 100);
        if (balanceText != null)
        {
            // One decimal place, so 57.26 shows as "57.3%".
            balanceText.text = $"{balance:0.0}%";
        }

        // Attack UI 
        if (spitSlider != null)
        {
            spitSlider.value = spitChargeTimer;
            // Notches only turn on here; OnAtkSpit and AttackSpit set them back.
            if (spitChargeTimer >= spitChargeLight)
            {
                spitChargeLightNotch.GetComponent<Image>().color = overThresholdColor;
            }
            if (spitChargeTimer >= spitChargeHeavy)
            {
                spitChargeHeavyNotch.GetComponent<Image>().color = overThresholdColor;
            }
        }

        // How long is the spit charged for?
        if (_isChargingSpit)
        {
            // The charge grows only while the button is held.
            spitChargeTimer += Time.deltaTime;
        }

        // Particle
        if (hitParticle.activeSelf)
        {
            particleTimer = Mathf.Clamp(particleTimer, 0, 100);
            // Counts down the 0.5 s set in GotHit, then hides the particle.
            particleTimer -= Time.deltaTime;

            if (particleTimer <= 0)
            {
                hitParticle.SetActive(false);
            }
        }

        // Debug Input
        if (Input.GetKeyDown(KeyCode.X))
        {
            // Pressing X applies 10 damage to this fighter through the normal hit path.
            GotHit(10);
        }
    }

    // Recovering from hit
    void OnRegainBalance(InputValue value)
    {
        bool isPressed = value.isPressed;

        if (_isRecovering)
        {
            if (isPressed)
            {
                // Presses only count while recovering.
                mashingTimer += mashingValue;
                Debug.Log("pressed");
            }
        }
    }

    // LMB - Spit
    void OnAtkSpit(InputValue value)
    {
        bool isPressed = value.isPressed;
        
        // Start charging spit
        if (isPressed && _canAttack)
        {
            _isChargingSpit = true;
            testAnimator.StartAttackChargeSpit();
        }
        // Shoot
        if (!isPressed)
        {
            _isChargingSpit = false;

            // Release fires once the charge reaches the light threshold; shorter holds discard the
            // charge and reset the notches.
            if (spitChargeTimer >= spitChargeLight || spitChargeTimer >= spitChargeHeavy)
            {
                AttackSpit();
                testAnimator.StartAttackSpit();
            }
            else
            {
                spitChargeTimer = 0;
                spitChargeLightNotch.GetComponent<Image>().color = underThresholdColor;
                spitChargeHeavyNotch.GetComponent<Image>().color = underThresholdColor;

                testAnimator.StopAttackChargeSpit();
            }
        }
    }

    // KEY1 - Headbutt
    void OnAtkHeadbutt()
    {
        if (_canAttack)
        {
            // Attacks and movement stay locked until StopAttackHeadbutt runs.
            _canAttack = false;
            testAnimator.StartAttackHeadbutt();
            gameObject.GetComponent<PlayerMovement>()._canMove = false;
        }
    }

    // KEY2 - Kick
    void OnAtkKick()
    {
        if (_canAttack)
        {
            _canAttack = false;
            testAnimator.StartAttackKick();
            gameObject.GetComponent<PlayerMovement>()._canMove = false;
        }
    }

    // What to do when receving damage
    public void GotHit(float damageTaken)
    {
        // Damage is divided by baseDef and scaled by balanceMultiplier, so 10 against baseDef 2 at
        // balance 40 (multiplier 1.5) removes 7.5.
        balanceTextAnimator.StartHitAnimation();

        hitParticle.SetActive(true);
        particleTimer = .5f;

        damageTaken /= stats.baseDef;
        balance -= damageTaken * balanceMultiplier;
        Debug.Log(damageTaken);
        _isRecovering = true;
        // Each hit restarts recovery and discards earlier mashing.
        currentRecoveryTimer = recoveryTimer;
        mashingTimer = 0;
        // Stuns movement for the fighter's stunTime through PlayerMovement.
        gameObject.GetComponent<PlayerMovement>()._isStunned = true;
        gameObject.GetComponent<PlayerMovement>().stunTimer = gameObject.GetComponent<PlayerMovement>().stunTime;
    }

    // Animator Functions
    public void StopAttackHeadbutt()
    {
        // Lifts the lock that OnAtkHeadbutt set.
        _canAttack = true;
        gameObject.GetComponent<PlayerMovement>()._canMove = true;
    }
    public void StopAttackKick()
    {
        // Lifts the lock that OnAtkKick set.
        _canAttack = true;
        gameObject.GetComponent<PlayerMovement>()._canMove = true;
    }
    public void AttackSpit()
    {
        // Charges from light up to just below heavy spawn spitBullet1, and heavy or more spawn
        // spitBullet2. Each bullet gets this component for atkStat and revenge. Without a
        // firePoint nothing spawns, and spitChargeTimer keeps its value.
        if (firePoint != null)
        {
            if (spitChargeTimer >= spitChargeLight && spitChargeTimer < spitChargeHeavy)
            {
                GameObject bullet = Instantiate(spitBullet1, firePoint.position, firePoint.rotation);
                bullet.GetComponent<SpitBullet>().thisLlamaCombat = this;
                spitChargeTimer = 0;
                spitChargeLightNotch.GetComponent<Image>().color = underThresholdColor;
                spitChargeHeavyNotch.GetComponent<Image>().color = underThresholdColor;
            }
            else if (spitChargeTimer >= spitChargeHeavy)
            {
                GameObject bullet = Instantiate(spitBullet2, firePoint.position, firePoint.rotation);
                bullet.GetComponent<SpitBullet>().thisLlamaCombat = this;
                spitChargeTimer = 0;
                spitChargeLightNotch.GetComponent<Image>().color = underThresholdColor;
                spitChargeHeavyNotch.GetComponent<Image>().color = underThresholdColor;
            }
        }
    }

    /// <summary>
    /// Bands are open at the bottom: balance 50 gives 1.5, 30 gives 1.7, and 10 gives 2.
    /// </summary>
    private void SetBalanceMultiplier()
    {
        // Over 80%
        if (balance > 80)
        {
            balanceMultiplier = 1;
        }
        // 50-80%
        else if (balance <= 80 && balance > 50)
        {
            balanceMultiplier = 1.2f;
        }
        // 30-50%
        else if (balance <= 50 && balance > 30)
        {
            balanceMultiplier = 1.5f;
        }
        // 10-30%
        else if (balance <= 30 && balance > 10)
        {
            balanceMultiplier = 1.7f;
        }
        // Under 10% 
        else if (balance <= 10)
        {
            balanceMultiplier = 2;
        }
    }
}
