/*
 * Declares one InControl action for each gamepad control, plus a mouse button and Submit/Cancel,
 * and provides a factory that binds them. The constructor first registers each button action by
 * name. It then builds the stick and pad axes from those directional actions, so each direction
 * must exist before any composite that reads it. CreateWithDefaultBindings binds every control to
 * the gamepad input of the same name. It then binds Start and Back according to the controller
 * family, and repeats that step whenever the active device changes. Submit and Cancel listen to
 * the same inputs as Action1 and Action2, so one press raises both.
 */
using UnityEngine;

namespace Controller
{
    using InControl;

    public class PlayerActions : PlayerActionSet
    {
        public PlayerAction LeftStickUp;
        public PlayerAction LeftStickDown;
        public PlayerAction LeftStickLeft;
        public PlayerAction LeftStickRight;
        /// <summary>
        /// Composite of the four directional actions above; it has no binding of its own and takes
        /// its value from them.
        /// </summary>
        public PlayerTwoAxisAction LeftStick;
        /// <summary>
        /// Signed single axis: LeftStickLeft pulls it negative and LeftStickRight positive, so a
        /// stick pushed fully left reads -1.
        /// </summary>
        public PlayerOneAxisAction LeftStickX;
        public PlayerOneAxisAction LeftStickY;
        public PlayerAction LeftStickButton;

        public PlayerAction RightStickUp;
        public PlayerAction RightStickDown;
        public PlayerAction RightStickLeft;
        public PlayerAction RightStickRight;
        public PlayerTwoAxisAction RightStick;
        public PlayerOneAxisAction RightStickX;
        public PlayerOneAxisAction RightStickY;
        public PlayerAction RightStickButton;

        public PlayerAction DPadUp;
        public PlayerAction DPadDown;
        public PlayerAction DPadLeft;
        public PlayerAction DPadRight;
        public PlayerTwoAxisAction DPad;
        public PlayerOneAxisAction DPadX;
        public PlayerOneAxisAction DPadY;

        public PlayerAction LeftTrigger;
        public PlayerAction RightTrigger;
        public PlayerAction LeftBumper;
        public PlayerAction RightBumper;

        public PlayerAction Action1;
        public PlayerAction Action2;
        public PlayerAction Action3;
        public PlayerAction Action4;

        public PlayerAction Start;
        public PlayerAction Back;

        public PlayerAction MouseLeftButton;

        public PlayerAction Submit;
        public PlayerAction Cancel;


        public PlayerActions()
        {
            LeftStickUp = CreatePlayerAction("LeftStickUp");
            LeftStickDown = CreatePlayerAction("LeftStickDown");
            LeftStickLeft = CreatePlayerAction("LeftStickLeft");
            LeftStickRight = CreatePlayerAction("LeftStickRight");
            // InControl takes the directions in the order negative X, positive X, negative Y,
            // positive Y, so swapping the arguments would invert an axis; Down is the negative Y
            // side here.
            LeftStick = CreateTwoAxisPlayerAction(LeftStickLeft, LeftStickRight, LeftStickDown, LeftStickUp);
            LeftStickX = CreateOneAxisPlayerAction(LeftStickLeft, LeftStickRight);
            LeftStickY = CreateOneAxisPlayerAction(LeftStickDown, LeftStickUp);
            LeftStickButton = CreatePlayerAction("LeftStickButton");

            RightStickUp = CreatePlayerAction("RightStickUp");
            RightStickDown = CreatePlayerAction("RightStickDown");
            RightStickLeft = CreatePlayerAction("RightStickLeft");
            RightStickRight = CreatePlayerAction("RightStickRight");
            RightStick = CreateTwoAxisPlayerAction(RightStickLeft, RightStickRight, RightStickDown, RightStickUp);
            RightStickX = CreateOneAxisPlayerAction(RightStickLeft, RightStickRight);
            RightStickY = CreateOneAxisPlayerAction(RightStickDown, RightStickUp);
            RightStickButton = CreatePlayerAction("RightStickButton");

            DPadUp = CreatePlayerAction("DPadUp");
            DPadDown = CreatePlayerAction("DPadDown");
            DPadLeft = CreatePlayerAction("DPadLeft");
            DPadRight = CreatePlayerAction("DPadRight");
            DPad = CreateTwoAxisPlayerAction(DPadLeft, DPadRight, DPadDown, DPadUp);
            DPadX = CreateOneAxisPlayerAction(DPadLeft, DPadRight);
            DPadY = CreateOneAxisPlayerAction(DPadDown, DPadUp);

            LeftTrigger = CreatePlayerAction("LeftTrigger");
            RightTrigger = CreatePlayerAction("RightTrigger");
            LeftBumper = CreatePlayerAction("LeftBumper");
            RightBumper = CreatePlayerAction("RightBumper");

            Action1 = CreatePlayerAction("Action1");
            Action2 = CreatePlayerAction("Action2");
            Action3 = CreatePlayerAction("Action3");
            Action4 = CreatePlayerAction("Action4");

            Start = CreatePlayerAction("Start");
            Back = CreatePlayerAction("Back");

            MouseLeftButton = CreatePlayerAction("MouseLeftButton");

            Submit = CreatePlayerAction("Submit");
            Cancel = CreatePlayerAction("Cancel");
        }


        /// <summary>
        /// Builds a fresh set and binds every action; the constructor adds no bindings, so callers
        /// get defaults only through this method.
        /// </summary>
        public static PlayerActions CreateWithDefaultBindings()
        {
            PlayerActions playerActions = new PlayerActions();

            playerActions.LeftStickUp.AddDefaultBinding(InputControlType.LeftStickUp);
            playerActions.LeftStickDown.AddDefaultBinding(InputControlType.LeftStickDown);
            playerActions.LeftStickLeft.AddDefaultBinding(InputControlType.LeftStickLeft);
            playerActions.LeftStickRight.AddDefaultBinding(InputControlType.LeftStickRight);
            playerActions.LeftStickButton.AddDefaultBinding(InputControlType.LeftStickButton);

            playerActions.RightStickUp.AddDefaultBinding(InputControlType.RightStickUp);
            playerActions.RightStickDown.AddDefaultBinding(InputControlType.RightStickDown);
            playerActions.RightStickLeft.AddDefaultBinding(InputControlType.RightStickLeft);
            playerActions.RightStickRight.AddDefaultBinding(InputControlType.RightStickRight);
            playerActions.RightStickButton.AddDefaultBinding(InputControlType.RightStickButton);

            playerActions.DPadUp.AddDefaultBinding(InputControlType.DPadUp);
            playerActions.DPadDown.AddDefaultBinding(InputControlType.DPadDown);
            playerActions.DPadLeft.AddDefaultBinding(InputControlType.DPadLeft);
            playerActions.DPadRight.AddDefaultBinding(InputControlType.DPadRight);

            playerActions.LeftTrigger.AddDefaultBinding(InputControlType.LeftTrigger);
            playerActions.RightTrigger.AddDefaultBinding(InputControlType.RightTrigger);
            playerActions.LeftBumper.AddDefaultBinding(InputControlType.LeftBumper);
            playerActions.RightBumper.AddDefaultBinding(InputControlType.RightBumper);

            playerActions.Action1.AddDefaultBinding(InputControlType.Action1);
            playerActions.Action2.AddDefaultBinding(InputControlType.Action2);
            playerActions.Action3.AddDefaultBinding(InputControlType.Action3);
            playerActions.Action4.AddDefaultBinding(InputControlType.Action4);

			// Start and Back depend on the controller family, so their bindings are rebuilt in
			// this closure rather than set once. It clears both first so bindings from a previous
			// device do not pile up. That also removes Escape, which is why Escape is added back
			// on every run.
			var rebind = new Rebind((inputDevice) => {
				playerActions.Start.ClearBindings ();
				playerActions.Back.ClearBindings ();
				playerActions.Start.AddDefaultBinding(Key.Escape);

				// Matching uses lowercase substrings of the device name: a name containing both
				// "xbox" and "one" takes this branch, while an Xbox name without "one" falls
				// through to the generic branch.
				bool xboxOne = inputDevice.Name.ToLower().Contains("xbox") && inputDevice.Name.ToLower().Contains("one");
				if (xboxOne) {
					Debug.Log ("PlayerActions: Xbox one XBOXONE");
					playerActions.Start.AddDefaultBinding(InputControlType.Menu);
					playerActions.Back.AddDefaultBinding(InputControlType.View);
				} else if (inputDevice.Name.ToLower().Contains ("playstation")) {
					Debug.Log ("PlayerActions: PLAYSTATION");
					playerActions.Start.AddDefaultBinding(InputControlType.Options);
					playerActions.Back.AddDefaultBinding(InputControlType.Share);
					playerActions.Back.AddDefaultBinding(InputControlType.TouchPadTap);
				}
				else
				{
					Debug.Log("PlayerActions: OTHER, Name: " + inputDevice.Name);

					// Generic pads accept Start, a touchpad tap or View as Start, so a device that
					// reports any of these can open the menu.
					playerActions.Start.AddDefaultBinding(InputControlType.Start);
					playerActions.Start.AddDefaultBinding(InputControlType.TouchPadTap);
					playerActions.Start.AddDefaultBinding(InputControlType.View);
					playerActions.Back.AddDefaultBinding(InputControlType.Back);
				}
			});

            // Applies the per-device bindings once, for whatever device is active right now.
            rebind(InputManager.ActiveDevice);

            // Reruns the rebind each time InControl reports a new active device, so switching
            // controllers mid-game updates Start and Back.
            InputManager.OnActiveDeviceChanged += (inputDevice) => rebind(inputDevice);

            playerActions.MouseLeftButton.AddDefaultBinding(Mouse.LeftButton);

            playerActions.Submit.AddDefaultBinding(InputControlType.Action1);
            playerActions.Cancel.AddDefaultBinding(InputControlType.Action2);

            return playerActions;
        }

		/// <summary>
		/// Private delegate type, so the rebind lambda can be held in a variable and called both
		/// directly and from the device-change event.
		/// </summary>
		private delegate void Rebind(InputDevice inputDevice);
    }
}
