using UnityEngine;
using PriviRex;

/// <summary>
/// On an AudioSource: muffles it while something in OCCLUSION_LAYERMASK lies between the main
/// listener and the source, within OCCLUSION_DISTANCE.
/// </summary>
public class AudioOcclusion : MonoBehaviour {

  public static LayerMask OCCLUSION_LAYERMASK = -1;
  public static float OCCLUSION_DISTANCE = 30f;

  [Range(0f, 1f)]
  public float occludedVolume = 0.3f;

  private AudioSource source;
  private float volume;

  private void Awake() {
    source = GetComponent<AudioSource>();
    volume = source.volume;
  }

  private void Update() {
    AudioListener listener = MainAudioListener.main;
    if (listener == null) {
      return;
    }
    // Cast from the listener, so the player's own body around it is not taken for a wall.
    Vector3 from = listener.transform.position;
    Vector3 to = transform.position - from;
    float distance = Mathf.Min(to.magnitude, OCCLUSION_DISTANCE);
    RaycastHit hit;
    bool occluded = Physics.Raycast(from, to.normalized, out hit, distance, OCCLUSION_LAYERMASK);
    source.volume = occluded ? volume * occludedVolume : volume;
  }
}
