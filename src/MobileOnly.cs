/*
 * Destroys its own GameObject in Awake except on mobile or WebGL.
 */
using UnityEngine;

public class MobileOnly : MonoBehaviour
{
    void Awake ()
    {
        if (Application.isMobilePlatform || Application.platform == RuntimePlatform.WebGLPlayer)
            return;

        Destroy(gameObject);
    }
}
