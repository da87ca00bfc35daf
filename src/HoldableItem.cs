/*
 * Lets the player pick up an item with the first interaction action and carry it as a child of the
 * player. Hold records the pickup time and clears interactable, and PlaceableItem later reads
 * those fields to enforce the cooldown and to make resetting items interactable again.
 */
using UnityEngine;
using PriviRex;
using UnityEngine.InputSystem;

public class HoldableItem: PlayerInteractable
{
public float interactionRange = 10f;
public Vector3 pickupScale = Vector3.one;
public Vector3 holdPosition = Vector3.up * -0.5f;
public Vector3 holdRotation = Vector3.one;
public float cooldownTime = 0f;
public Rigidbody toggleKinematic;
public bool resets, interactable = true;
[HideInInspector] public float interactionTime;
/// <summary>
/// Reports -1 instead of the range while the item is not interactable, which is the case from Hold
/// until a resetting PlaceableItem re-enables it.
/// </summary>
public override float maxInteractionRange { get => !interactable ? -1f : interactionRange; }

/// <summary>
/// Disables the item's colliders, then parents it to the player without keeping world pose, so
/// holdPosition and holdRotation are relative to the player. The scale is multiplied, not set, so
/// each pickup compounds pickupScale. toggleKinematic is flipped rather than set.
/// </summary>
public void Hold() {
foreach (var collider in GetComponents<Collider>())
{
collider.enabled = false;
}
Player.player.holding = this;
transform.SetParent(Player.player.transform, false);
transform.localScale = Vector3.Scale(transform.localScale, pickupScale);
transform.localPosition = holdPosition;
transform.localRotation = Quaternion.Euler(holdRotation);
if (toggleKinematic != null) {
toggleKinematic.isKinematic = !toggleKinematic.isKinematic;
}
interactionTime = Time.time;
interactable = false;
}

public override void Interact(PlayerInteraction pi, int action)
{
// A pickup needs an empty hand and more than cooldownTime seconds since the last hold or resetting
// place stamped interactionTime.
if (action == 0 && Player.player.holding == null && Time.time - interactionTime > cooldownTime) Hold();
}

public override void HoverEnter(PlayerInteraction pi)
{
string str;
if (Player.player.holding == null) {
str = "Pick Up - " + pi.actions[0].action.GetBindingDisplayString(InputBinding.DisplayStringOptions.UseShortNames);
} else {
str = "Your already holding something.";
}
Player.player.SetInteractionText(str);
}

public override void HoverExit(PlayerInteraction pi)
{
Player.player.interactionText.gameObject.SetActive(false);
}
}
