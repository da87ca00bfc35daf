// Plain stand-in for the Unity Input System: the host sets an action's value as a device would, and
// an action reads it only while its asset is enabled.
namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        public bool enabled { get; private set; }
        public void Enable() { enabled = true; }
    }

    public class InputAction
    {
        public readonly InputActionAsset asset;
        readonly string key;

        /// <summary>Set by the host: a pressed button reads 1 on x, a stick or a mouse both axes.</summary>
        public Vector2 value;

        public InputAction(InputActionAsset asset, string key)
        {
            this.asset = asset;
            this.key = key;
        }

        public T ReadValue<T>() where T : struct
        {
            if (!asset.enabled) return default;
            return typeof(T) == typeof(float) ? (T)(object)value.x : (T)(object)value;
        }

        public string GetBindingDisplayString(InputBinding.DisplayStringOptions options = 0) => key;
    }

    public class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }
        public InputActionAsset asset => action.asset;

        public static InputActionReference Create(InputAction action) => new InputActionReference { action = action };
    }

    public struct InputBinding
    {
        public enum DisplayStringOptions { UseShortNames = 4 }
    }
}

namespace UnityEngine.InputSystem.OnScreen
{
    public abstract class OnScreenControl : MonoBehaviour
    {
        public string controlPath
        {
            get { return controlPathInternal; }
            set { controlPathInternal = value; }
        }

        protected abstract string controlPathInternal { get; set; }
    }
}

namespace UnityEngine.InputSystem.Layouts
{
    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property)]
    public class InputControlAttribute : System.Attribute
    {
        public string layout { get; set; }
    }
}

namespace UnityEngine.InputSystem.UI
{
    // The game names this namespace but calls nothing in it; a namespace needs a type to exist.
    internal static class NamespaceAnchor { }
}
