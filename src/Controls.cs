/*
 * Builds one input action asset in code and keeps each of its maps and actions in a read-only
 * field. The Character, Connecting and Menu properties hand out small structs that read those
 * fields, so callers reach an action as controls.Menu.Back. Enable, Disable and enumeration pass
 * straight through to the asset, which covers all three maps at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem;

/// <summary>
/// The game's input actions in the shape the Input System generates for an actions asset: the maps
/// Character (Move, Jump), Connecting (Connect) and Menu (Select, Back, Left, Right), bound for the
/// control schemes Keyboard and Gamepad. Each user gets its own instance.
/// </summary>
public class Controls : IInputActionCollection
{
    public InputActionAsset asset { get; }

    public Controls()
    {
        asset = new InputActionAsset();
        // Character
        m_Character = asset.AddActionMap("Character");
        m_Character_Move = m_Character.AddAction("Move", InputActionType.Value);
        // As a composite, the action's value is Positive less Negative: d alone gives 1, a alone
        // -1, and both held give 0, which InputAction.Changed treats as a cancel.
        m_Character_Move.AddCompositeBinding("1DAxis")
            .With("Negative", "<Keyboard>/a", groups: "Keyboard")
            .With("Positive", "<Keyboard>/d", groups: "Keyboard");
        // The stick feeds the same action directly, and only under the Gamepad scheme.
        m_Character_Move.AddBinding("<Gamepad>/leftStick/x", groups: "Gamepad");
        m_Character_Jump = m_Character.AddAction("Jump", InputActionType.Button);
        m_Character_Jump.AddBinding("<Keyboard>/space", groups: "Keyboard");
        // buttonSouth is also bound to Connect and Select, as enter is to both of those, so one
        // press reaches every enabled action with a matching binding.
        m_Character_Jump.AddBinding("<Gamepad>/buttonSouth", groups: "Gamepad");
        // Connecting
        m_Connecting = asset.AddActionMap("Connecting");
        m_Connecting_Connect = m_Connecting.AddAction("Connect", InputActionType.Button);
        m_Connecting_Connect.AddBinding("<Keyboard>/enter", groups: "Keyboard");
        m_Connecting_Connect.AddBinding("<Gamepad>/buttonSouth", groups: "Gamepad");
        // Menu
        m_Menu = asset.AddActionMap("Menu");
        m_Menu_Select = m_Menu.AddAction("Select", InputActionType.Button);
        m_Menu_Select.AddBinding("<Keyboard>/enter", groups: "Keyboard");
        m_Menu_Select.AddBinding("<Gamepad>/buttonSouth", groups: "Gamepad");
        m_Menu_Back = m_Menu.AddAction("Back", InputActionType.Button);
        m_Menu_Back.AddBinding("<Keyboard>/escape", groups: "Keyboard");
        m_Menu_Back.AddBinding("<Gamepad>/buttonEast", groups: "Gamepad");
        m_Menu_Left = m_Menu.AddAction("Left", InputActionType.Button);
        // a and d are shared with Move, so which actions respond depends on the maps that are
        // enabled.
        m_Menu_Left.AddBinding("<Keyboard>/a", groups: "Keyboard");
        m_Menu_Left.AddBinding("<Gamepad>/dpad/left", groups: "Gamepad");
        m_Menu_Right = m_Menu.AddAction("Right", InputActionType.Button);
        m_Menu_Right.AddBinding("<Keyboard>/d", groups: "Keyboard");
        m_Menu_Right.AddBinding("<Gamepad>/dpad/right", groups: "Gamepad");
    }

    public IEnumerator<InputAction> GetEnumerator() => asset.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>
    /// Enables every map in the asset; to use one map only, call Enable on its struct instead.
    /// </summary>
    public void Enable() => asset.Enable();
    public void Disable() => asset.Disable();

    // Character
    private readonly InputActionMap m_Character;
    private readonly InputAction m_Character_Move;
    private readonly InputAction m_Character_Jump;
    /// <summary>
    /// Holds only the wrapper, so a new copy on each property read costs little and every copy acts
    /// on the same actions.
    /// </summary>
    public struct CharacterActions
    {
        private Controls m_Wrapper;
        public CharacterActions(Controls wrapper) { m_Wrapper = wrapper; }
        public InputAction Move => m_Wrapper.m_Character_Move;
        public InputAction Jump => m_Wrapper.m_Character_Jump;
        /// <summary>
        /// Get returns the map itself, so Enable and Disable here leave the other maps untouched.
        /// </summary>
        public InputActionMap Get() => m_Wrapper.m_Character;
        public void Enable() => Get().Enable();
        public void Disable() => Get().Disable();
    }
    public CharacterActions Character => new CharacterActions(this);

    // Connecting
    private readonly InputActionMap m_Connecting;
    private readonly InputAction m_Connecting_Connect;
    public struct ConnectingActions
    {
        private Controls m_Wrapper;
        public ConnectingActions(Controls wrapper) { m_Wrapper = wrapper; }
        public InputAction Connect => m_Wrapper.m_Connecting_Connect;
        public InputActionMap Get() => m_Wrapper.m_Connecting;
        public void Enable() => Get().Enable();
        public void Disable() => Get().Disable();
    }
    public ConnectingActions Connecting => new ConnectingActions(this);

    // Menu
    private readonly InputActionMap m_Menu;
    private readonly InputAction m_Menu_Select;
    private readonly InputAction m_Menu_Back;
    private readonly InputAction m_Menu_Left;
    private readonly InputAction m_Menu_Right;
    public struct MenuActions
    {
        private Controls m_Wrapper;
        public MenuActions(Controls wrapper) { m_Wrapper = wrapper; }
        public InputAction Select => m_Wrapper.m_Menu_Select;
        public InputAction Back => m_Wrapper.m_Menu_Back;
        public InputAction Left => m_Wrapper.m_Menu_Left;
        public InputAction Right => m_Wrapper.m_Menu_Right;
        public InputActionMap Get() => m_Wrapper.m_Menu;
        public void Enable() => Get().Enable();
        public void Disable() => Get().Disable();
    }
    public MenuActions Menu => new MenuActions(this);
}
