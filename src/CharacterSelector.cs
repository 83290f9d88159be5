using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Users;

public class CharacterSelector : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _orderedPrefabs;

    private CharacterSelectUI _ui;

    /// <summary>
    /// Slot arrays of 4 are indexed by join row; a user ID of 0 marks an empty row.
    /// </summary>
    private uint[] _connectedUserIDs;
    private bool[] _readyUsers;
    private int[] _selectionIndexes;
    private bool[] _selectionAvailability;

    #region Setup

    /// <summary>
    /// Initializes variables used in character select process
    /// Sets up all currently connected devces
    /// Listens for device changes
    /// </summary>
    private void Awake()
    {
        _ui = GetComponent<CharacterSelectUI>();
        _connectedUserIDs = new uint[4]; // Currently only allowing 4 possible inputs
        _readyUsers = new bool[4];
        _selectionIndexes = new int[4];
        _selectionAvailability = new bool[4];

        // Set connection id to 0 meaning no connection for that row
        for(int i = 0; i < 4; i++)
        {
            _connectedUserIDs[i] = 0;
        }

        // Prevent duplicate characters
        for(int i = 0; i < _selectionAvailability.Length; i++)
        {
            _selectionAvailability[i] = true;
        }

        // Setting up initial active devices
        var devices = new List<InputDevice>(InputSystem.devices);
        foreach (InputDevice device in devices)
        {
            if(device is Keyboard || device is Gamepad)
            {
                SetupDevice(device);
            }
        }

        InputSystem.onDeviceChange += InputSystem_onDeviceChange;
    }

    /// <summary>
    /// Stops listening for devices and turns off the joining and menu controls, so neither calls
    /// into this selector once its scene is gone
    /// </summary>
    private void OnDestroy()
    {
        InputSystem.onDeviceChange -= InputSystem_onDeviceChange;
        foreach (InputUser user in InputUser.all)
        {
            Controls controls = (Controls)user.actions;
            controls.Connecting.Disable();
            controls.Menu.Disable();
        }
    }

    /// <summary>
    /// Sets up newly added keyboards and gamepads that are not yet paired
    /// </summary>
    /// <param name="device"></param>
    /// <param name="change"></param>
    private void InputSystem_onDeviceChange(InputDevice device, InputDeviceChange change)
    {
        // Wrong device
        if (!(device is Keyboard) && !(device is Gamepad))
        {
            return;
        }

        if (change == InputDeviceChange.Added)
        {
            // If a device has been added check if it isnt paired with anything before giving it easy access to these controls
            if (!InputUser.FindUserPairedToDevice(device).HasValue)
            {
                SetupDevice(device);
            }
        }
    }

    /// <summary>
    /// Pairs and associates User with specific Device.
    /// Enables Joining controls
    /// </summary>
    /// <param name="device"></param>
    private void SetupDevice(InputDevice device)
    {
        InputUser user = InputUser.PerformPairingWithDevice(device);
        Controls controls = new Controls();
        user.AssociateActionsWithUser(controls);
        user.ActivateControlScheme(device.description.deviceClass);

        // Give user connecting abilities
        controls.Connecting.Connect.performed += Connect_performed;
        // Will keep this off until player is connected
        controls.Menu.Select.performed += Select_performed;
        controls.Menu.Back.performed += Back_performed;
        controls.Menu.Left.performed += Left_performed;
        controls.Menu.Right.performed += Right_performed;
        controls.Connecting.Enable();
    }

    private void Right_performed(InputAction.CallbackContext context)
    {
        InputUser user = InputUser.FindUserPairedToDevice(context.control.device).Value;

        int i = 0;
        // Finds the row of this user; if absent, i reaches 4 and the next index is out of range.
        for (; i < 4 && !_connectedUserIDs[i].Equals(user.id); i++) ;

        if (!_readyUsers[i])
        {
            _ui.SetSelection(i, UpdateSelectionIndex(i, 1));
        }
    }

    private void Left_performed(InputAction.CallbackContext context)
    {
        InputUser user = InputUser.FindUserPairedToDevice(context.control.device).Value;

        int i = 0;
        for (; i < 4 && !_connectedUserIDs[i].Equals(user.id); i++) ;

        if (!_readyUsers[i])
        {
            _ui.SetSelection(i, UpdateSelectionIndex(i, -1));
        }
    }

    private void Back_performed(InputAction.CallbackContext context)
    {
        InputUser user = InputUser.FindUserPairedToDevice(context.control.device).Value;

        int i = 0;
        for (; i < 4 && !_connectedUserIDs[i].Equals(user.id); i++) ;

        // Unready User
        if (_readyUsers[i])
        {
            _readyUsers[i] = false;
            // Unreadying frees the character so another player can pick it.
            _selectionAvailability[_selectionIndexes[i]] = true;
            _ui.SetCharacterReady(i, false);
        }
        // Disconnect User
        else
        {
            // Back on an unready row disconnects; the device returns to waiting for Connect.
            _connectedUserIDs[i] = 0;
            Controls controls = (Controls)user.actions;
            controls.Menu.Disable();
            controls.Connecting.Enable();
            _ui.CharacterDisconnect(i);
        }
    }

    private void Select_performed(InputAction.CallbackContext context)
    {
        InputUser user = InputUser.FindUserPairedToDevice(context.control.device).Value;

        int i = 0;
        for (; i < 4 && !_connectedUserIDs[i].Equals(user.id); i++) ;

        // Readying only works if no other player already holds this character.
        if (_selectionAvailability[_selectionIndexes[i]])
        {
            _selectionAvailability[_selectionIndexes[i]] = false;
            _readyUsers[i] = true;
            _ui.SetCharacterReady(i, true);
        }

        // Stops at the first connected row that is not ready; reaching 4 means everyone connected
        // is ready. With no one connected this is also true.
        for(i = 0; i < 4 && (_connectedUserIDs[i] == 0 || _readyUsers[i]); i++);

        if(i == 4)
        {
            List<InputUser> players = new List<InputUser>();
            List<GameObject> characters = new List<GameObject>();

            for(i = 0; i < _connectedUserIDs.Length; i++)
            {
                if(_connectedUserIDs[i] != 0)
                {
                    // Characters and players are added in the same row order, so index i refers to
                    // one player in both lists.
                    characters.Add(_orderedPrefabs[_selectionIndexes[i]]);

                    for(int j = 0; j < InputUser.all.Count; j++)
                    {
                        if(InputUser.all[j].id == _connectedUserIDs[i])
                        {
                            players.Add(InputUser.all[j]);
                            ((Controls)InputUser.all[j].actions).Disable();
                        }
                    }
                }
            }

            GameManager.Instance.SetConnectedUsers(players);
            GameManager.Instance.SetUserCharacterPrefabs(characters);

            GameManager.Instance.GoToLevel();
        }
    }

    private void Connect_performed(InputAction.CallbackContext context)
    {
        int i = 0;
        // Joins into the first free row; a fifth join attempt is ignored.
        for (; i < 4 && _connectedUserIDs[i] != 0; i++) ;

        if(i < 4)
        {
            InputUser user = InputUser.FindUserPairedToDevice(context.control.device).Value;
            _connectedUserIDs[i] = user.id;
            Controls controls = (Controls)user.actions;
            controls.Connecting.Disable();
            controls.Menu.Enable();
            _ui.CharacterConnect(i);
        }
    }

    // Character Select Logic

    private int UpdateSelectionIndex(int userIndex, int mod)
    {
        // Wraps around the four options, e.g. 3 + 1 becomes 0 and 0 - 1 becomes 3.
        int futureSelectionIndex = _selectionIndexes[userIndex] + mod;

        if (futureSelectionIndex >= _selectionIndexes.Length)
        {
            futureSelectionIndex = 0;
        }
        else if (futureSelectionIndex < 0)
        {
            futureSelectionIndex = _selectionIndexes.Length - 1;
        }

        _selectionIndexes[userIndex] = futureSelectionIndex;

        return futureSelectionIndex;
    }
    #endregion
}
