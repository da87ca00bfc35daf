/*
 * Makes a creature leap at the player on trigger entry, fly a gravity arc, and cling to the
 * player's face before dropping off. handleTrigger aims the leap and sets jumping. Update then
 * moves the creature with a raycast each frame. A hit on the player parents it to the player for
 * the face phase. Any other hit, or the end of that phase, disables this component and re-enables
 * Spider.
 */
using UnityEngine;
using UnityEngine.Events;

public class FaceBug : MonoBehaviour {
	public float jumpSpeed = 1;
	public float velocityPrediction = 1;
	public LayerMask collisionMask = ~0;

	/// <summary>
	/// jumping and onFace each select a phase in Update; jumping clears when the face phase starts.
	/// </summary>
	bool jumping = false;
	bool onFace = false;
	Vector3 velocity;
	Spider spider;
	float faceDelay = 0;
	float attackTime = 0;

	void Awake () {
		spider = GetComponent<Spider>();
	}

	void Update () {
		Transform trans = transform;
		if (onFace) {
			faceDelay += Time.deltaTime;
			// The creature jitters on the face roughly every 0.02 s. attackTime sums these steps,
			// so it drops off after about 0.4 s.
			if (faceDelay > 0.02f) {
				trans.localPosition = Vector3.forward + Random.insideUnitSphere * 0.7f;
				trans.localRotation = Quaternion.Euler(90, 0, Random.value * 360);
				attackTime += faceDelay;
				if (attackTime >= 0.4f) {
					trans.localPosition = Vector3.zero;
					trans.SetParent(null);
					spider.enabled = true;
					enabled = false;
				}
				faceDelay = 0;
			}
		}
		if (jumping) {
			velocity += Physics.gravity * Time.deltaTime;
			Vector3 movePos = trans.localPosition;
			Vector3 move = velocity * Time.deltaTime;
			Vector3 nextPos = movePos + move;
			float moveDist = move.magnitude;
			if (moveDist > 0) {
				move *= 1 / moveDist;
				RaycastHit hit;
				// The ray spans the whole frame step, so a fast jump still detects colliders
				// between positions.
				if (Physics.Raycast( movePos, move, out hit, moveDist, collisionMask )) {
					if (hit.collider.CompareTag("Player")) {
						Player.player.Damage(1);
						trans.localPosition = Vector3.forward;
						trans.localRotation = Quaternion.Euler(90, 0, 0);
						spider.Animate(Random.value * 100);
						trans.SetParent(Player.player.transform, false);
						onFace = true;
						jumping = false;
					} else {
						enabled = false;
						spider.enabled = true;
					}
				} else {
					trans.localPosition = nextPos;
				}
			}
		}
	}

	public void handleTrigger (Collider hit, Collider trig) {
		Player player = Player.player;
		if (hit.CompareTag("Player") && !player.animating && !jumping) {
			Transform trans = transform;
			Vector3 targetPos = player.transform.position - trans.localPosition;
			float jumpDist = targetPos.magnitude;
			// Leads the target by the player's velocity times the estimated flight time,
			// velocityPrediction * jumpDist / jumpSpeed.
			targetPos += player.rbody.velocity * (velocityPrediction * jumpDist / jumpSpeed);
			jumpDist = targetPos.magnitude;
			spider.Animate(Random.value * 100);
			if (jumpDist > 0 ) {
				Vector3 jumpDir = targetPos * (1 / jumpDist);
				trans.localRotation = Quaternion.LookRotation(-jumpDir) * Quaternion.Euler(90, 0, 0);
				// The flight time is t = jumpDist / jumpSpeed, and subtracting gravity * t/2
				// cancels the drop so the arc ends on target. For example, distance 10 at speed 5
				// gives t = 2 and adds 9.81 upward under default gravity.
				velocity = jumpDir * jumpSpeed - Physics.gravity * (0.5f * jumpDist / jumpSpeed);
			} else {
				velocity = Vector3.zero;
			}
			// The trigger is disabled so that further entries cannot retarget mid-jump.
			trig.enabled = false;
			jumping = true;
		}
		
	}

	void OnTriggerEnter (Collider c) {
		handleTrigger(c, GetComponent<Collider>());
	}
}
