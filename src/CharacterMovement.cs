/*
 * Drives a 2D platformer character through physics. Input callbacks record a move direction and
 * trigger jumps, FixedUpdate turns that direction into forces, caps horizontal speed and probes
 * for ground, and Update picks the sprite from the grounded flag. SetControls must hand over the
 * Controls before input can reach the character, and OnDestroy removes the same handlers. Slow is
 * a coroutine started from outside; it halves the speed cap for two seconds of blinking, ten
 * cycles of 0.1 seconds half-transparent and 0.1 seconds opaque.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class CharacterMovement : MonoBehaviour
{
    private const float MOVE_ACCEL = 35f;
    private const float MAX_SPEED = 6f;
    private const float JUMP_FORCE = 8.5f;

    [SerializeField]
    private Sprite _groundedSprite;
    [SerializeField]
    private Sprite _airbornSprite;

    private Rigidbody2D _rb2d;
    private SpriteRenderer _spr;

    private int _moveDir;
    private bool _isGrounded;
    private bool _hasSecondJump;
    private float _personalSlowModifier;
    private Controls _controls;

    private void Awake()
    {
        _rb2d = GetComponent<Rigidbody2D>();
        _spr = GetComponent<SpriteRenderer>();

        _moveDir = 0;
        _isGrounded = false;
        _hasSecondJump = true;
        _personalSlowModifier = 1;
        _controls = null;
    }

    private void Update()
    {
        if (_isGrounded)
        {
            _spr.sprite = _groundedSprite;
        }
        else
        {
            _spr.sprite = _airbornSprite;
        }
    }

    private void FixedUpdate()
    {
        float currentSpeed = Mathf.Abs(_rb2d.velocity.x);

        // Caps speed of character to MAX_SPEED. Accounts for personal slow effect and other forces (Ex: platforms, wind)
        if (currentSpeed > MAX_SPEED * _personalSlowModifier)
        {
            // Example: while slowed the cap is 6 × 0.5 = 3, so at a speed of 5 an impulse of 2 is
            // applied against the direction of travel.
            float overSpeed = currentSpeed - MAX_SPEED * _personalSlowModifier;
            _rb2d.AddForce(Vector2.right * -Mathf.Sign(_rb2d.velocity.x) * overSpeed, ForceMode2D.Impulse);
        }

        // If a movement key is being pressed:
        // add force in that direction
        // else if speed is above snap to stop speed:
        // add force in oposite direction
        // else
        // set speed to 0
        if (_moveDir != 0)
        {
            _rb2d.AddForce(Vector2.right * _moveDir * MOVE_ACCEL, ForceMode2D.Force);
        }
        else if (currentSpeed > .5f)
        {
            _rb2d.AddForce(Vector2.right * -Mathf.Sign(_rb2d.velocity.x) * MOVE_ACCEL, ForceMode2D.Force);
        }
        else
        {
            // Below 0.5 the remaining horizontal speed is cancelled with one impulse rather than
            // braked by the 35-unit force, so the character snaps to a stop.
            _rb2d.AddForce(Vector2.right * -Mathf.Sign(_rb2d.velocity.x) * currentSpeed, ForceMode2D.Impulse);
        }

        // A zero direction keeps the last facing, and facing left is shown by turning the object
        // 180 degrees about Y.
        if(_moveDir > 0)
        {
            transform.rotation = Quaternion.identity;
        }else if(_moveDir < 0)
        {
            transform.rotation = Quaternion.Euler(0, 180, 0);
        }

        // Ground probe: a circle of radius 0.38 centred 0.15 below the pivot. Any non-trigger
        // collider other than the character's own counts, touching one also restores the second
        // jump, and the loop stops at the first hit.
        Collider2D[] colliders = Physics2D.OverlapCircleAll((Vector2)transform.position + new Vector2(0, -.15f), .38f);
        int i = 0;
        _isGrounded = false;
        for (; i < colliders.Length && !_isGrounded; i++)
        {
            Collider2D collider = colliders[i];
            if(collider.gameObject != gameObject && !collider.isTrigger)
            {
                _isGrounded = true;
                _hasSecondJump = true;
            }
        }
    }

    public void SetControls(Controls controls)
    {
        _controls = controls;

        _controls.Character.Move.performed += Move_performed;
        _controls.Character.Move.canceled += Move_canceled;
        _controls.Character.Jump.performed += Jump_performed;
    }

    public IEnumerator Slow()
    {
        _personalSlowModifier = .5f;

        for (int i = 0; i < 10; i++)
        {
            _spr.color = new Color(1, 1, 1, .5f);
            yield return new WaitForSeconds(.1f);
            _spr.color = new Color(1, 1, 1, 1);
            yield return new WaitForSeconds(.1f);
        }

        _personalSlowModifier = 1;
    }

    private void Jump()
    {
        // This caps the upward force a character can get while also adding more force if yVelocity is negative when space is pressed
        // Allows for faster double jumps
        if (_rb2d.velocity.y < JUMP_FORCE)
        {
            // For a body of mass 1 these two impulses leave vertical speed at exactly 8.5 whatever
            // it was, for example -4 + 4 + 8.5.
            _rb2d.AddForce(Vector2.up * -_rb2d.velocity.y, ForceMode2D.Impulse);
            _rb2d.AddForce(Vector2.up * JUMP_FORCE, ForceMode2D.Impulse);
        }
        else
        {
            _rb2d.AddForce(Vector2.up * JUMP_FORCE / 2, ForceMode2D.Impulse);
        }
    }


    private void Move_performed(InputAction.CallbackContext context)
    {
        // Axis values of 1 and -1 give those directions; a fraction such as 0.4 rounds up to 1,
        // while -0.4 rounds up to 0.
        _moveDir = Mathf.CeilToInt(context.ReadValue<float>());
    }

    private void Move_canceled(InputAction.CallbackContext context)
    {
        _moveDir = 0;
    }

    private void Jump_performed(InputAction.CallbackContext context)
    {
        // A grounded jump keeps the second jump available, an airborne one uses it up, and the
        // next ground contact in FixedUpdate restores it.
        if (_isGrounded)
        {
            Jump();
        }
        else if (_hasSecondJump)
        {
            Jump();
            _hasSecondJump = false;
        }
    }

    private void OnDestroy()
    {
        _controls.Character.Move.performed -= Move_performed;
        _controls.Character.Move.canceled -= Move_canceled;
        _controls.Character.Jump.performed -= Jump_performed;
    }
}
