// Stands in for Unity's Input System package (UnityEngine.InputSystem and .Users): keyboards and
// gamepads whose controls the host sets, action assets, maps and actions with bindings in control
// schemes, and users paired with a device. Setting a control performs or cancels the enabled
// actions of the device's user that are bound to it in the user's control scheme.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public struct InputDeviceDescription
    {
        public string deviceClass;
    }

    public enum InputDeviceChange
    {
        Added
    }

    public class InputDevice
    {
        public InputDeviceDescription description;
        private readonly Dictionary<string, float> _controls = new Dictionary<string, float>();

        internal float Read(string control) => _controls.GetValueOrDefault(control);

        /// <summary>
        /// The host's part: a press is 1, a release 0, a stick any value.
        /// </summary>
        public void Set(string control, float value)
        {
            _controls[control] = value;
            Users.InputUser.Changed(this, control);
        }
    }

    public class Keyboard : InputDevice
    {
        public Keyboard() { description.deviceClass = "Keyboard"; }
    }

    public class Gamepad : InputDevice
    {
        public Gamepad() { description.deviceClass = "Gamepad"; }
    }

    public class InputControl
    {
        public InputDevice device;
    }

    public static class InputSystem
    {
        private static readonly List<InputDevice> _devices = new List<InputDevice>();

        public static IReadOnlyList<InputDevice> devices => _devices;
        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        public static T AddDevice<T>() where T : InputDevice, new()
        {
            T device = new T();
            _devices.Add(device);
            onDeviceChange?.Invoke(device, InputDeviceChange.Added);
            return device;
        }

        internal static void Reset()
        {
            _devices.Clear();
            onDeviceChange = null;
        }
    }

    public interface IInputActionCollection : IEnumerable<InputAction>
    {
        void Enable();
        void Disable();
    }

    public enum InputActionType
    {
        Value,
        Button
    }

    public class InputActionAsset : IInputActionCollection
    {
        private readonly List<InputActionMap> _maps = new List<InputActionMap>();

        public InputActionMap AddActionMap(string name)
        {
            var map = new InputActionMap(name);
            _maps.Add(map);
            return map;
        }

        public void Enable() => _maps.ForEach(m => m.Enable());
        public void Disable() => _maps.ForEach(m => m.Disable());
        public IEnumerator<InputAction> GetEnumerator() => _maps.SelectMany(m => m.actions).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class InputActionMap
    {
        public readonly string name;
        public readonly List<InputAction> actions = new List<InputAction>();

        public InputActionMap(string name) { this.name = name; }

        /// <summary>
        /// The type is ignored, so every nonzero value performs the action, while the real Input
        /// System performs a Button once per press past its threshold.
        /// </summary>
        public InputAction AddAction(string name, InputActionType type = InputActionType.Value)
        {
            var action = new InputAction(name);
            actions.Add(action);
            return action;
        }

        public void Enable() => actions.ForEach(a => a.Enable());
        public void Disable() => actions.ForEach(a => a.Disable());
    }

    public class InputAction
    {
        public struct CallbackContext
        {
            public InputControl control;
            internal float value;

            /// <summary>
            /// Unboxes the stored float, so only ReadValue&lt;float&gt; works here; other types
            /// throw InvalidCastException, unlike the real package.
            /// </summary>
            public T ReadValue<T>() where T : struct => (T)(object)value;
        }

        // A binding names a control as <DeviceClass>/control; the parts of a composite name its
        // part (Negative or Positive) and point at the composite.
        internal class Binding
        {
            public string path;
            public string groups;
            public string part;
            public Binding composite;
        }

        public struct CompositeSyntax
        {
            private readonly InputAction _action;
            private readonly Binding _composite;

            internal CompositeSyntax(InputAction action, Binding composite)
            {
                _action = action;
                _composite = composite;
            }

            public CompositeSyntax With(string name, string binding, string groups = null)
            {
                _action._bindings.Add(new Binding { path = binding, groups = groups, part = name, composite = _composite });
                return this;
            }
        }

        public readonly string name;
        public bool enabled { get; private set; }
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;
        private readonly List<Binding> _bindings = new List<Binding>();
        private CallbackContext _state;

        public InputAction(string name) { this.name = name; }

        /// <summary>
        /// Interactions and processors are dropped.
        /// </summary>
        public void AddBinding(string path, string interactions = null, string processors = null, string groups = null) =>
            _bindings.Add(new Binding { path = path, groups = groups });

        public CompositeSyntax AddCompositeBinding(string composite) => new CompositeSyntax(this, new Binding { path = composite });

        public void Enable() => enabled = true;

        // Disabling an action in progress cancels it.
        public void Disable()
        {
            enabled = false;
            if (_state.value != 0)
            {
                _state.value = 0;
                canceled?.Invoke(_state);
            }
        }

        /// <summary>
        /// A control of the device changed: with a binding to it in the scheme, the action is
        /// performed with its new value (a composite's positive part less its negative part), or
        /// canceled when that value returns to 0.
        /// </summary>
        internal void Changed(InputDevice device, string control, string scheme)
        {
            // A binding matches only by its exact path and by a groups string equal to the scheme,
            // without the wildcards or semicolon-separated groups the real package accepts.
            Binding binding = _bindings.Find(b => b.path == $"<{device.description.deviceClass}>/{control}" && b.groups == scheme);
            if (binding == null)
            {
                return;
            }
            float value = binding.composite == null
                ? device.Read(control)
                : _bindings.Where(b => b.composite == binding.composite)
                    .Sum(b => (b.part == "Positive" ? 1 : -1) * device.Read(b.path.Substring(b.path.IndexOf('/') + 1)));
            float before = _state.value;
            _state = new CallbackContext { control = new InputControl { device = device }, value = value };
            if (value != 0)
            {
                performed?.Invoke(_state);
            }
            else if (before != 0)
            {
                canceled?.Invoke(_state);
            }
        }
    }
}

namespace UnityEngine.InputSystem.Users
{
    public struct InputUser
    {
        private class State
        {
            public uint id;
            public InputDevice device;
            public IInputActionCollection actions;
            public string scheme;
        }

        private static readonly List<State> _users = new List<State>();
        private readonly State _state;

        private InputUser(State state) { _state = state; }

        // Ids count from 1.
        public uint id => _state.id;
        public IInputActionCollection actions => _state.actions;
        public static IReadOnlyList<InputUser> all => _users.Select(s => new InputUser(s)).ToList();

        public static InputUser PerformPairingWithDevice(InputDevice device)
        {
            var state = new State { id = (uint)_users.Count + 1, device = device };
            _users.Add(state);
            return new InputUser(state);
        }

        public static InputUser? FindUserPairedToDevice(InputDevice device)
        {
            State state = _users.Find(s => s.device == device);
            return state == null ? null : new InputUser(state);
        }

        public void AssociateActionsWithUser(IInputActionCollection actions) => _state.actions = actions;
        public void ActivateControlScheme(string scheme) => _state.scheme = scheme;

        internal static void Reset() => _users.Clear();

        // Only actions enabled before the change take it, and only while they stay enabled.
        internal static void Changed(InputDevice device, string control)
        {
            // Only actions tied to a user paired with the device react, while in the real package
            // an enabled action with no user reacts to any matching device.
            foreach (State user in _users.Where(s => s.device == device && s.actions != null).ToList())
            {
                foreach (InputAction action in user.actions.Where(a => a.enabled).ToList())
                {
                    if (action.enabled)
                    {
                        action.Changed(device, control, user.scheme);
                    }
                }
            }
        }
    }
}
