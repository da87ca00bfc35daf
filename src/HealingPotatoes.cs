/*
 * Within 3 units, the first interaction action restores the player to full health, and hovering
 * shows a prompt naming that action's short binding.
 */
using PriviRex;
using UnityEngine.InputSystem;

public class HealingPotatoes: PlayerInteractable
{
public override float maxInteractionRange {
get {
return 3f;
}
}

public override void Interact(PlayerInteraction pi, int action)
{
if (action == 0) {
Player.player.SetHealth(Player.player.maxHealth);
}
}

public override void HoverEnter(PlayerInteraction pi)
{
Player.player.SetInteractionText("Eat Potatoes(Heal) - " + pi.actions[0].action.GetBindingDisplayString(InputBinding.DisplayStringOptions.UseShortNames));
}

public override void HoverExit(PlayerInteraction pi)
{
Player.player.interactionText.gameObject.SetActive(false);
}
}
