using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// On the player's camera: the look action's value times SENSITIVITY turns the body, the camera's
/// parent, by yaw and tilts the camera by pitch.
/// </summary>
public class LookInput : MonoBehaviour {

  public static float SENSITIVITY = 1f;
  public static float FIELD_OF_VIEW = 60f;

  public InputActionReference lookAction;
  public float yaw, pitch;

  private Camera cam;

  private void Awake() {
    cam = GetComponent<Camera>();
  }

  private void Update() {
    Vector2 v = lookAction.action.ReadValue<Vector2>();
    yaw += v.x * SENSITIVITY;
    // Clamped at straight up and down.
    pitch = Mathf.Clamp(pitch - v.y * SENSITIVITY, -90f, 90f);
    transform.parent.localRotation = Quaternion.Euler(0f, yaw, 0f);
    transform.localRotation = Quaternion.Euler(pitch, 0f, 0f);
    cam.fieldOfView = FIELD_OF_VIEW;
  }

  /// <summary>
  /// Takes yaw and pitch from the direction the rotation faces.
  /// </summary>
  public void LookRotation(Quaternion rotation) {
    Vector3 f = rotation * Vector3.forward;
    yaw = Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg;
    pitch = -Mathf.Asin(f.y) * Mathf.Rad2Deg;
  }
}
