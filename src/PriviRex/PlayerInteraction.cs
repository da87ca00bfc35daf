/*
 * Each frame, casts a ray forward from this object and tracks which PlayerInteractable it points
 * at. On a change it calls HoverExit on the old target and HoverEnter on the new one. While
 * something is hovered, it calls Interact with the action's index for every action whose value
 * exceeds 0.5. Two on-screen controls expose a button or Vector2 control path.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;
using UnityEngine.InputSystem.OnScreen;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Layouts;

namespace PriviRex
{
    public class PlayerInteraction : MonoBehaviour
    {
        public InputActionReference[] actions;
        [HideInInspector]
        public PlayerInteractable hovering;

        //Custom data can be added to any PlayerInteraction instance which PlayerInteractable instance can use
        public object data;

        public LayerMask layerMask = ~0;
        public float maxInteractionRange = 10f;

        void Update()
        {
            Transform t = transform;
            Vector3 p = t.position;
            Vector3 f = t.forward;

            RaycastHit hit;
            PlayerInteractable h = null;
            if (Physics.Raycast(p, f, out hit, maxInteractionRange, layerMask))
            {
                h = hit.transform.GetComponent<PlayerInteractable>();
                // A target's own maxInteractionRange can shorten the reach below this component's
                // range.
                if (h != null && hit.distance > h.maxInteractionRange)
                { 
                    h = null;
                }

                if (h != null)
                {
                    if (hovering != h)
                    {
                        if (hovering != null)
                        {
                            hovering.HoverExit(this);
                        }
                        hovering = h;
                        h.HoverEnter(this);
                    }

                    //Triggers
                    int i, l;
                    for (i = 0, l = actions.Length; i < l; i++)
                    {
                        // This fires every frame the input is held, not just on the press.
                        if (actions[i].action.ReadValue<float>() > 0.5f)
                        {
                            h.Interact(this, i);
                        }
                    }
                }
            }

            // This runs when the ray misses, hits a non-interactable or hits one that is out of
            // its range.
            if (h == null && hovering != null)
            {
                hovering.HoverExit(this);
                hovering = null;
            }
        }
    }

    public class VirtualButton : OnScreenControl
    {
        [InputControl(layout = "Button")]
        [SerializeField]
        private string m_ControlPath;

        protected override string controlPathInternal
        { get { return m_ControlPath; } set { m_ControlPath = value; } }
    }

    public class VirtualJoystick : OnScreenControl
    {
        [InputControl(layout = "Vector2")]
        [SerializeField]
        private string m_ControlPath;

        protected override string controlPathInternal
        { get { return m_ControlPath; } set { m_ControlPath = value; } }
    }
}
