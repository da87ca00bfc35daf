/*
 * Player controller hub, reachable through the static player. Awake caches input, look, movement
 * and rigidbody components, builds the heart icons and, when respawning, restores the saved pose
 * and health. Update handles the pause toggle, heart pulse, footstep timing and blood splat
 * timeout. Damage, Stumble, FallInSinkhole and dying drive coroutines that fade the overlay, move
 * the body or reload scenes, and SavePoint writes the current state to the save slot chosen by
 * loadedSave.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using PriviRex;

public class Player : MonoBehaviour
{
/// <summary>
/// Set in Awake and cleared in OnDestroy; other scripts use it to reach the current player.
/// </summary>
public static Player player;
/// <summary>
/// -2 means saving is off and SavePoint does nothing, -1 means no slot yet and the first SavePoint
/// creates one, and 0 or more indexes Save.Data.saves.
/// </summary>
public static int loadedSave = -2;
/// <summary>
/// Set before a scene load and consumed by the next Player.Awake, which then clears it.
/// </summary>
public static bool respawning;

public int health = 5, maxHealth = 5;
public LayerMask audioOcclusionLayerMask = -1;
public float footstepRate = 4f;
public GameObject heartPrefab, pauseMenu;
public Text interactionText, onscreenText;
public Image overlayImage, bloodSplat;
public AudioSource owSfx;
public HoldableItem holding;
public FootstepAudio step;
public InputActionReference pause;

[HideInInspector] public bool animating;
[HideInInspector] public LookInput look;
[HideInInspector] public Rigidbody rbody;
[HideInInspector] public Vector3 cameraBasePos;

private PlayerInteraction interaction;
private PlatformMovementInput movement;
private PlatformMovement pmovement;
private RectTransform[] hearts;
/// <summary>
/// bloodSplatTime starts at 2, so the splat timeout in Update stays idle until Damage resets it to
/// 0.
/// </summary>
private float lastPauseTrigger, bloodSplatTime = 2f;

void Awake() {
player = this;
AudioOcclusion.OCCLUSION_LAYERMASK = audioOcclusionLayerMask;
AudioOcclusion.OCCLUSION_DISTANCE = 30f;

if (!pause.asset.enabled) {
pause.asset.Enable();
}

look = GetComponent<LookInput>();
interaction = GetComponent<PlayerInteraction>();
movement = GetComponentInParent<PlatformMovementInput>();
pmovement = GetComponentInParent<PlatformMovement>();
rbody = GetComponentInParent<Rigidbody>();

// The array holds maxHealth hearts: the prefab object itself is heart 0, and each clone goes to x
// = 32 + i * 32, so hearts 1 and 2 sit at 64 and 96, each tilted up to 10 degrees.
hearts = new RectTransform[maxHealth];
hearts[0] = heartPrefab.GetComponent<RectTransform>();
for (int i = 1; i < maxHealth; i++) {
var c = Instantiate(heartPrefab, heartPrefab.transform.parent).GetComponent<RectTransform>();
c.localRotation = Quaternion.Euler(0f, 0f, Random.Range(-10f, 10f));
var pos = c.anchoredPosition;
pos.x = 32f + i * 32f;
c.anchoredPosition = pos;
hearts[i] = c;
}

// Captured before any shake or stumble offset, so other scripts can restore the camera's resting
// offset.
cameraBasePos = transform.localPosition;
SetHealth(health);

if (respawning) {
// Position is restored on the rigidbody's transform, while yaw and pitch go to the look component.
var tr = rbody.transform;
var sdt = Save.Data.saves[loadedSave];
tr.localPosition = new Vector3(sdt.x, sdt.y, sdt.z);
look.yaw = sdt.yaw;
look.pitch = sdt.pitch;
SetHealth(sdt.health);
respawning = false;
}
}

private void OnDestroy() {
player = null;
}

void Update() {
// Uses real time, so the half-second debounce still works while the pause menu sets timeScale to
// 0.
if (pause.action.ReadValue<float>() > 0.5f && Time.realtimeSinceStartup - lastPauseTrigger > 0.5f) {
pauseMenu.SetActive(!pauseMenu.activeSelf);
lastPauseTrigger = Time.realtimeSinceStartup;
}

float r = Time.time * 20f;
// Each visible heart pulses 0.97 radians behind the previous one.
for (int i = 0; i < health; i++) {
hearts[i].localScale = Vector3.one * (1f + Mathf.Sin(r) * 0.07f);
r += 0.97f;
}

if (pmovement.grounded) {
// Speed as a fraction of walk speed, capped at 1, scales footstepRate; at walk speed or faster,
// footstepTime rises by 4 per second by default.
float f = Mathf.Min(1f, rbody.velocity.magnitude / pmovement.walkSpeed) * footstepRate;
step.footstepTime += f * Time.deltaTime;
}

// Hides the splat one second after Damage shows it.
if (bloodSplatTime < 1f) {
bloodSplatTime += Time.deltaTime;
if (bloodSplatTime >= 1f) {
bloodSplat.gameObject.SetActive(false);
}
}
}

public void ToggleAnimating(bool animate) {
animating = animate;
movement.enabled = !animate;
}

/// <summary>
/// Without a save slot it reloads the current scene; otherwise it respawns in the saved scene.
/// </summary>
public void Die() {
if (loadedSave < 0) {
SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
return;
}
respawning = true;
SceneManager.LoadScene(Save.Data.saves[loadedSave].scene);
}
/// <summary>
/// Shows exactly the hearts with index below hp; values above maxHealth show all of them.
/// </summary>
public void SetHealth(int hp) {
health = hp;
for (int i = 0; i < maxHealth; i++) {
hearts[i].gameObject.SetActive(i < health);
}
}
/// <summary>
/// Returns true only when this hit brings health to 0 or below, after starting the dying coroutine.
/// Hearts from health - hp up to health - 1 are hidden, so health 5 and hp 2 hide hearts 3 and 4.
/// At 0 or less health it returns false and changes nothing.
/// </summary>
public bool Damage(int hp) {
if (health <= 0) return false;

for (int i = Mathf.Max(0, health - hp); i < health; i++) {
hearts[i].gameObject.SetActive(false);
}

var tr = bloodSplat.rectTransform;
var lp = tr.localPosition;
lp.x = Random.Range(-128f, 128f);
lp.y = Random.Range(-128f, 128f);
tr.localPosition = lp;
tr.localScale = Vector3.one * Random.Range(1f, 5f);
bloodSplatTime = 0f;
bloodSplat.gameObject.SetActive(true);
owSfx.Play();

health -= hp;
if (health <= 0) {
StartCoroutine(dying());
return true;
}
return false;
}
/// <summary>
/// Costs one health; the stumble animation runs only if that hit did not kill.
/// </summary>
public void Stumble(Vector3 slide, Vector3 resetPos, Quaternion resetRot) {
if (!Damage(1)) {
ToggleAnimating(true);
overlayImage.color = new Color(0f, 0f, 0f, 0f);
overlayImage.gameObject.SetActive(true);
StartCoroutine(stumbleAnimation(slide, resetPos, resetRot));
}
}
public void SetInteractionText(string txt) {
interactionText.text = txt;
interactionText.gameObject.SetActive(true);
}
/// <summary>
/// Skips saving when loadedSave is -2. With -1 it appends a new slot and adopts its index, so later
/// calls overwrite that slot. The parent's position, look angles, health and scene name are stored,
/// and the file is written.
/// </summary>
public void SavePoint(string checkpt) {
if (loadedSave == -2) {
return;
}

SaveState sdt;

if (loadedSave == -1) {
sdt = new SaveState();
loadedSave = Save.Data.saves.Count;
Save.Data.saves.Add(sdt);
} else {
sdt = Save.Data.saves[loadedSave];
}

var tr = transform.parent;
sdt.health = health;
sdt.x = tr.localPosition.x;
sdt.y = tr.localPosition.y;
sdt.z = tr.localPosition.z;
sdt.yaw = look.yaw;
sdt.pitch = look.pitch;
sdt.scene = SceneManager.GetActiveScene().name;

Save.SaveToFile();
}

/// <summary>
/// For the first half second the camera slides and the overlay darkens to opaque. The body then
/// moves to the reset pose with zero velocity, input returns and the camera resets, and the overlay
/// fades back out over the next half second.
/// </summary>
IEnumerator stumbleAnimation(Vector3 stumbleSlide, Vector3 stumblePos, Quaternion stumbleRot) {
float t = 0f;

while (t < 0.5f) {
t += Time.deltaTime;
transform.localPosition += stumbleSlide * Time.deltaTime;
overlayImage.color = new Color(0f, 0f, 0f, t * 2f);
yield return new WaitForEndOfFrame();
}
transform.parent.localPosition = stumblePos;
look.LookRotation(stumbleRot);
rbody.velocity = Vector3.zero;
ToggleAnimating(false);
transform.localPosition = cameraBasePos;

while (t < 1f) {
t += Time.deltaTime;
overlayImage.color = new Color(0f, 0f, 0f, 2f - t * 2f);
yield return new WaitForEndOfFrame();
}

overlayImage.gameObject.SetActive(false);
}

/// <summary>
/// Frees rotation, pushes the body along x with a random tumble and locks input; the coroutine
/// drops any held item in place, waits half a second, fades to black over half a second, mutes the
/// listener and loads build scene 2.
/// </summary>
public void FallInSinkhole() {
rbody.constraints = RigidbodyConstraints.None;
rbody.velocity = new Vector3(10f, 0f, 0f);
rbody.angularVelocity = Random.insideUnitSphere * 10f;
ToggleAnimating(true);
StartCoroutine(fallInSinkholeAnimation());
}

private IEnumerator fallInSinkholeAnimation() {
if (holding != null) holding.transform.SetParent(null, true);
yield return new WaitForSeconds(0.5f);
overlayImage.color = new Color(0f, 0f, 0f, 0f);
overlayImage.gameObject.SetActive(true);
float t = 0f;
while (t < 1f) {
t += Time.deltaTime * 2f;
overlayImage.color = new Color(0f, 0f, 0f, t);
yield return new WaitForEndOfFrame();
}
AudioListener.volume = 0f;
SceneManager.LoadScene(2);
}

/// <summary>
/// Frees rotation and spins the body, then after half a second reloads through Die.
/// </summary>
private IEnumerator dying()
{
rbody.constraints = RigidbodyConstraints.None;
rbody.angularVelocity = Random.insideUnitSphere * 10f;
yield return new WaitForSeconds(0.5f);
Die();
}
}
