/*
 * Launches a player upward on trigger contact and shows the open sprite for half a second
 * afterwards.
 */
using UnityEngine;

public class Spring : MonoBehaviour
{
    // Classes
    // Constants
    private const float BOUNCE_FORCE = 17f;
    private const float ANIMATION_TIME = 0.5f;
    // Enums
    // Structs
    // Serialized Variables
    [SerializeField] private Sprite _closedSprite;
    [SerializeField] private Sprite _openSprite;

    // Variables
    private SpriteRenderer _spr;
    private float _animationTimer;

    // Properties

    // Methods

    // Unity Functions
    private void Awake()
    {
        _spr = GetComponent<SpriteRenderer>();
        _animationTimer = 0;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            Rigidbody2D playerRigid = collision.GetComponent<Rigidbody2D>();
            // Players already rising at 8.5 or more are ignored.
            if (playerRigid.velocity.y < 8.5f)
            {
                // Impulses change velocity by impulse over mass: at mass 1 the first cancels the
                // vertical speed and the second sets it to 17, so every bounce leaves with the
                // same upward speed whatever the fall speed.
                playerRigid.AddForce(Vector2.up * (-playerRigid.velocity.y), ForceMode2D.Impulse);
                playerRigid.AddForce(Vector2.up * BOUNCE_FORCE, ForceMode2D.Impulse);
                _animationTimer = ANIMATION_TIME;
                AudioManager.Instance.SpringBounce();
            }
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (_animationTimer > 0)
        {
            _spr.sprite = _openSprite;
            _animationTimer -= Time.deltaTime;
        }
        else
        {
            _spr.sprite = _closedSprite;
        }
    }
}
