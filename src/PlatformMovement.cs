using UnityEngine;

/// <summary>
/// On the player's body with its Rigidbody: walks along the body's facing, and is grounded while the
/// ground lies within groundDistance below.
/// </summary>
public class PlatformMovement : MonoBehaviour {

  public float walkSpeed = 4f;
  public float groundDistance = 1.1f;
  public LayerMask groundMask = ~0;
  [HideInInspector] public bool grounded;

  private Rigidbody rbody;

  private void Awake() {
    rbody = GetComponent<Rigidbody>();
  }

  private void Update() {
    RaycastHit hit;
    grounded = Physics.Raycast(transform.position, Vector3.down, out hit, groundDistance, groundMask);
  }

  /// <summary>
  /// Sets the horizontal velocity from a move input, y forward and x to the right; the vertical one
  /// is kept.
  /// </summary>
  public void Move(Vector2 input) {
    Vector3 v = (transform.forward * input.y + transform.right * input.x) * walkSpeed;
    v.y = rbody.velocity.y;
    rbody.velocity = v;
  }
}
