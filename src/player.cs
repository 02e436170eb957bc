using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
    public Rigidbody2D rb;
    public float speed;
    public float jumpingPower;
    public LayerMask groundLayer;
    public Transform groundCheck;
    private float horizontale;
    private float verticale;
    private SpriteRenderer sr;
    private Animator animator;

    public float maxHealth = 100f;
    public Slider healthBar;
    private float currentHealth;
    private Coroutine healthBarAnimationCoroutine;

    // Variables pour le dash
    public float dashSpeed = 20f;          // Vitesse du dash
    public float dashDuration = 0.2f;      // Durée du dash
    public float dashCooldown = 1f;        // Temps de recharge du dash
    private bool isDashing;                // Indique si le joueur est en train de dasher
    private float dashTime;                // Coup de temps restant pour le dash
    private float lastDashTime;            // Dernière fois que le joueur a dashé

    // Multiplicateurs de direction pour le dash
    public float horizontalDashMultiplier = 1.5f; // Renforce le dash horizontal
    public float verticalDashMultiplier = 0.8f;   // Atténue le dash vertical
    private Vector2 dashDirection;                // Direction du dash

    // Variables pour gérer le dashe aérien
    private bool hasAirDashed;             // Indique si le joueur a déjà effectué un dashe dans les airs

    // Checkpoint
    private Vector2 lastCheckpointPosition;

    // Prise non continue des dégats par les flammes
    private bool isTakingDamage; 
    private Coroutine damageCoroutine; // Coroutine pour gérer les dégâts continus

    private void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();
        currentHealth = maxHealth;
        healthBar.maxValue = maxHealth;
        healthBar.value = currentHealth;
        lastCheckpointPosition = transform.position;
    }

    private void Update()
    {
        animator.SetFloat("VerticalSpeed", rb.linearVelocity.y);
    }

    private void FixedUpdate()
    {
        if (isDashing)
        {
            // Velocity is overwritten every physics step during a dash, so gravity and input have
            // no effect until the dash ends.
            rb.linearVelocity = dashDirection * dashSpeed;

            dashTime -= Time.fixedDeltaTime;
            if (dashTime <= 0)
            {
                StopDash();
            }
        }
        else
        {
            Vector2 newVelocity = rb.linearVelocity;
            newVelocity.x = horizontale * speed;

            // When neither grounded nor moving vertically, newVelocity.y keeps the value copied
            // from rb.linearVelocity anyway, so both branches yield the same y.
            if (IsGrounded() || Mathf.Abs(rb.linearVelocity.y) > 0.01f)
            {
                newVelocity.y = rb.linearVelocity.y;
            }

            rb.linearVelocity = newVelocity;
        }

        animator.SetFloat("speed", Mathf.Abs(horizontale));
        animator.SetBool("isGrounded", IsGrounded());
        animator.SetBool("isDashed", isDashing);

        // Touching ground restores the air dash, even if a dash is still in progress.
        if (IsGrounded())
        {
            hasAirDashed = false;
        }
    }

    /// <summary>
    /// Input is ignored while dashing, so the dash direction stays fixed; the last direction read
    /// before the dash persists afterwards.
    /// </summary>
    public void Move(InputAction.CallbackContext context)
    {
        if (!isDashing)
        {
            Vector2 movement = context.ReadValue<Vector2>();
            horizontale = movement.x;
            verticale = movement.y;
            sr.flipX = horizontale < 0;
        }
    }

    public void Jump(InputAction.CallbackContext context)
    {
        if (context.performed && IsGrounded())
        {
            rb.linearVelocity = new Vector2(rb.linearVelocity.x, jumpingPower);
        }
    }

    public void Dash(InputAction.CallbackContext context)
    {
        // The cooldown counts from the dash start, so with dashDuration 0.2 and dashCooldown 1
        // there is 0.8 s between the end of one dash and the next.
        if (context.performed && Time.time > lastDashTime + dashCooldown && !isDashing)
        {
            bool isGrounded = IsGrounded();

            // Autoriser le dash au sol ou un dash aérien (si pas déjà utilisé)
            if (isGrounded || !hasAirDashed)
            {
                isDashing = true;
                dashTime = dashDuration;
                lastDashTime = Time.time;

                // Calcul de la direction du dash
                dashDirection = (horizontale == 0 && verticale == 0)
                    ? (sr.flipX ? Vector2.left : Vector2.right)
                    : new Vector2(horizontale, verticale).normalized;

                // Appliquer les multiplicateurs de direction
                dashDirection.x *= horizontalDashMultiplier;
                dashDirection.y *= verticalDashMultiplier;

                if (!isGrounded)
                {
                    hasAirDashed = true;
                }
            }
        }
    }

    private void StopDash()
    {
        isDashing = false;

        if (IsGrounded())
        {
            hasAirDashed = false;
        }
    }

    private bool IsGrounded()
    {
        // Ground test is a 0.25 x 0.1 horizontal capsule at groundCheck against groundLayer only.
        return Physics2D.OverlapCapsule(groundCheck.position, new Vector2(0.25f, 0.1f), CapsuleDirection2D.Horizontal, 0, groundLayer);
    }

    public void UpdateCheckpoint(Vector2 newCheckpoint)
    {
        lastCheckpointPosition = newCheckpoint;
        Debug.Log("Nouveau checkpoint enregistré : " + newCheckpoint);
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("DeathZone") || other.CompareTag("Enemies"))
        {
            // Hazards and enemies deal maxHealth damage, which always reaches zero after clamping.
            TakeDamage(maxHealth);
        }

        // Gestion des dégâts continus en zone de feu
        if (other.CompareTag("FlameZone") && !isTakingDamage)
        {
            isTakingDamage = true;
            damageCoroutine = StartCoroutine(ApplyContinuousDamage());
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.CompareTag("FlameZone"))
        {
            // Leaving any flame zone stops the damage, even if another flame zone is still
            // overlapping.
            isTakingDamage = false;
            if (damageCoroutine != null)
            {
                StopCoroutine(damageCoroutine);
                damageCoroutine = null;
            }
        }
    }

    private IEnumerator ApplyContinuousDamage()
    {
        while (isTakingDamage && currentHealth > 0)
        {
            // Damage scales with frame time, so it totals 90 per second regardless of frame rate;
            // a full 100 health lasts about 1.1 s.
            TakeDamage(90f * Time.deltaTime);
            yield return null; // Attend le prochain frame
        }
    }

    private void TakeDamage(float amount)
    {
        currentHealth -= amount;
        currentHealth = Mathf.Clamp(currentHealth, 0, maxHealth);

        // At zero health the bar is set directly instead of animated, and the respawn starts.
        if (currentHealth <= 0)
        {
            if (healthBarAnimationCoroutine != null)
                StopCoroutine(healthBarAnimationCoroutine);
            healthBar.value = currentHealth; // Assure que la barre atteint exactement 0
            StartCoroutine(RespawnCoroutine());
        }
        else
        {
            if (healthBarAnimationCoroutine != null)
                StopCoroutine(healthBarAnimationCoroutine);

            // Animating from the bar's current displayed value means that a new hit during an
            // animation continues smoothly instead of jumping.
            healthBarAnimationCoroutine = StartCoroutine(AnimateHealthBar(healthBar.value, currentHealth));
        }
    }

    private IEnumerator AnimateHealthBar(float startValue, float targetValue)
    {
        float elapsedTime = 0f;
        float duration = 0.5f; // Durée de l'animation

        // Lerp clamps t to 1, so an overshoot of elapsedTime on the last frame is harmless.
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            healthBar.value = Mathf.Lerp(startValue, targetValue, elapsedTime / duration);
            yield return null;
        }

        healthBar.value = targetValue; // Assure que la barre atteint exactement la valeur ciblée
    }

    private IEnumerator RespawnCoroutine()
    {
        // Désactiver le joueur pour éviter des comportements inattendus pendant le respawn
        enabled = false;
        // Disabling the behaviour stops Update and FixedUpdate, and stopping simulation prevents
        // further trigger callbacks from dealing damage during respawn.
        rb.simulated = false;

        // Cacher le personnage en cas de mort
        rb.linearVelocity = Vector2.zero;
        GetComponent<SpriteRenderer>().enabled = false;

        // Petite pause avant de respawn
        yield return new WaitForSeconds(0.1f);

        // Reset transform
        transform.position = lastCheckpointPosition;

        // réactivation personnage
        GetComponent<SpriteRenderer>().enabled = true;

        // Déclencher l'animation de respawn
        animator.SetTrigger("Respawn");
        yield return null; // L'Animator prend le trigger à sa mise à jour

        // Attendre la fin de l'animation
        yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);

        // Forcer l'animation à idle
        animator.SetFloat("speed", 0f);

        // Reset des entrées
        horizontale = 0f;
        // Held input is cleared so the player does not keep running after respawning; Move only
        // updates these when a new input callback arrives.
        verticale = 0f;

        // Réactivation du joueur
        enabled = true;
        rb.simulated = true;
        isDashing = false;
        hasAirDashed = false;

        // Reset des PV
        currentHealth = maxHealth;

        // Animation de remplissage de la barre de vie
        if (healthBarAnimationCoroutine != null)
            StopCoroutine(healthBarAnimationCoroutine);

        // Health is restored instantly, but the bar refills from its current value, normally 0,
        // over 0.5 s.
        healthBarAnimationCoroutine = StartCoroutine(AnimateHealthBar(healthBar.value, currentHealth));
    }
}
