/*
 * A spot where a specific held item can be placed. With that item in hand, the first interaction
 * action moves it to placeTransform's world pose, turns its colliders back on and empties the
 * player's hand. A resetting item becomes interactable again after its cooldown; otherwise this
 * spot disables its own colliders. Hover text offers placing or shows requiredText.
 */
using UnityEngine;
using PriviRex;
using UnityEngine.InputSystem;

public class PlaceableItem: PlayerInteractable
{
public HoldableItem requiredItem;
public string requiredText = "";
public float interactionRange = 10f;
public Transform placeTransform;

private Vector3 resetPos, resetScale;
private Quaternion resetRot;
private Transform resetParent;
private float resetRange;

/// <summary>
/// Records the required item's starting local pose, parent and range.
/// </summary>
void Start() {
var tr = requiredItem.transform;
resetPos = tr.localPosition;
resetScale = tr.localScale;
resetRot = tr.localRotation;
resetParent = tr.parent;
resetRange = requiredItem.interactionRange;
}

public override float maxInteractionRange { get => interactionRange; }

public override void Interact(PlayerInteraction pi, int action)
{
if (action == 0 && Player.player.holding == requiredItem) {
if (requiredItem.resets) {
// A resetting item cannot be placed again until its cooldown has passed since the last hold or
// place; it is then re-enabled and restamped.
if (Time.time - requiredItem.interactionTime < requiredItem.cooldownTime) return;
requiredItem.interactable = true;
requiredItem.interactionTime = Time.time;
} else {
// A non-resetting placement disables this object's own colliders.
foreach (var c in GetComponents<Collider>()) {
c.enabled = false;
}
}

var reqGo = Player.player.holding.gameObject;
var reqTr = reqGo.transform;
// After unparenting without keeping world pose, the local values set below are world values, so
// the item takes placeTransform's world position, rotation and scale.
reqTr.SetParent(null, false);
reqTr.localPosition = placeTransform.position;
reqTr.localRotation = placeTransform.rotation;
reqTr.localScale = placeTransform.lossyScale;

// Turns back on the colliders that HoldableItem.Hold disabled.
foreach (var c in reqGo.GetComponents<Collider>()) {
c.enabled = true;
}

Player.player.holding = null;
}
}

public override void HoverEnter(PlayerInteraction pi)
{
// Shows the place prompt only while the required item is held, otherwise requiredText.
string interactionText = Player.player.holding == requiredItem ? ("Place Item - " + pi.actions[0].action.GetBindingDisplayString(InputBinding.DisplayStringOptions.UseShortNames)) : requiredText;
Player.player.SetInteractionText(interactionText);
}

public override void HoverExit(PlayerInteraction pi)
{
Player.player.interactionText.gameObject.SetActive(false);
}
}
