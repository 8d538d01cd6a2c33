/*
 * Keeps one persistent set of cursor textures keyed by type and applies the one asked for. The
 * default entry is used when no configured cursor matches.
 */
using System.Linq;
using UnityEngine;

public class GameCursors : MonoBehaviour {
    public static GameCursors instance;

    public enum Types {
        Default,
        Hand,
        HandWrapped,
        Evidence,
        Magnifier,
        Dialogue
    }

    [System.Serializable]
    public class Cursor {
        public Types Type;
        public Texture2D Texture;
        public Vector2 Hotspot;
        public CursorMode Mode;

        public void Apply() {
            UnityEngine.Cursor.SetCursor(Texture, Hotspot, Mode);
        }
    }

    public Cursor[] Cursors;
    /// <summary>
    /// A null texture passed to SetCursor restores the system cursor. This entry is returned for
    /// any type that has no entry in Cursors.
    /// </summary>
    private readonly Cursor m_DefaultCursor = new Cursor() {
        Type = Types.Default,
        Texture = null,
        Hotspot = Vector2.zero,
        Mode = CursorMode.Auto
    };

    void Awake() {
        if (instance == null) {
            instance = this;
            DontDestroyOnLoad(gameObject);
        } else {
            Destroy(gameObject);
        }

        // This runs even on a duplicate that has just been scheduled for destruction, so every
        // Awake resets the cursor to the default.
        GetCursor(Types.Default).Apply();
    }

    /// <summary>
    /// Returns first cursor with given type. Otherwise default cursor.
    /// </summary>
    /// <returns>The cursor.</returns>
    /// <param name="type">Type.</param>
    public Cursor GetCursor(Types type) {
        // Only the first entry of a type is used; later duplicates in the array are ignored.
        var cursor = Cursors.FirstOrDefault(c => c.Type == type);
        return cursor != null ? cursor : m_DefaultCursor;
    }

    /// <summary>
    /// Apply cursor with given type. Otherwise default cursor.
    /// </summary>
    /// <param name="type">Type.</param>
    public void SetCursor(Types type) {
        GetCursor(type).Apply();
    }
}
