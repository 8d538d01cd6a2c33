/*
 * Keeps a single persistent instance that hides and locks the cursor while the last input came
 * from a gamepad. Otherwise it shows the cursor and confines it to the window only in fullscreen.
 */
using InControl;
using UnityEngine;

public class CursorLocker : MonoBehaviour {
    public static CursorLocker instance;

    public bool CursorDisabled {
        get;
        private set;
    }

    void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
            return;
        }

        // CursorDisabled stays false until the first change of input type is reported. Duplicates
        // return before reaching this point, so only the kept instance subscribes.
        InputService.action.OnLastInputTypeChanged += (BindingSourceType bst) => {
            CursorDisabled = InputService.IsGamepad();
        };

    }

    void Update () {
        if (CursorDisabled) {
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        } else {
            Cursor.visible = true;
            Cursor.lockState = !Screen.fullScreen ? CursorLockMode.None : CursorLockMode.Confined;
        }
    }
}
