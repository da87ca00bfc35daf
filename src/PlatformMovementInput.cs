using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// On the player's body: hands the move action's value to PlatformMovement while enabled.
/// </summary>
public class PlatformMovementInput : MonoBehaviour {

  public InputActionReference moveAction;

  private PlatformMovement movement;

  private void Awake() {
    movement = GetComponent<PlatformMovement>();
  }

  private void Update() {
    movement.Move(moveAction.action.ReadValue<Vector2>());
  }
}
