using UnityEngine;

/// <summary>
/// Player adds to footstepTime as the player walks; each whole step plays the step sound.
/// </summary>
public class FootstepAudio : MonoBehaviour {

  public AudioSource stepSfx;
  [HideInInspector] public float footstepTime;

  private void Update() {
    if (footstepTime >= 1f) {
      stepSfx.Play();
      footstepTime -= 1f;
    }
  }
}
