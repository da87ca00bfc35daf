using UnityEngine;

namespace PriviRex
{
    /// <summary>
    /// Something the player can look at and act on; PlayerInteraction hovers it within the smaller of
    /// its own range and maxInteractionRange.
    /// </summary>
    public abstract class PlayerInteractable : MonoBehaviour
    {
        public abstract float maxInteractionRange { get; }

        /// <summary>action is the index of the pressed action in PlayerInteraction.actions.</summary>
        public abstract void Interact(PlayerInteraction pi, int action);
        public abstract void HoverEnter(PlayerInteraction pi);
        public abstract void HoverExit(PlayerInteraction pi);
    }
}
