// Заглушка движка Unity (a stand-in for the Unity engine): пакет Input System.
namespace UnityEngine.InputSystem
{
    public enum InputActionPhase
    {
        Performed,
        Canceled
    }

    public class InputAction
    {
        private object _value;

        public T ReadValue<T>() where T : struct => _value is T value ? value : default;

        // Хост задаёт фазу и значение, как это делает Input System
        public CallbackContext Trigger(InputActionPhase phase, object value = null)
        {
            _value = value;
            return new CallbackContext(this, phase);
        }

        public readonly struct CallbackContext
        {
            private readonly InputActionPhase _phase;

            internal CallbackContext(InputAction action, InputActionPhase phase)
            {
                this.action = action;
                _phase = phase;
            }

            public InputAction action { get; }

            public bool performed => _phase == InputActionPhase.Performed;

            public bool canceled => _phase == InputActionPhase.Canceled;

            public T ReadValue<T>() where T : struct => action.ReadValue<T>();
        }
    }
}
