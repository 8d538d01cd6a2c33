/*
 * Registers its child renderers for outline drawing while visible to a camera, and unregisters
 * them on becoming invisible, being disabled or being destroyed.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OutlineSpriteEffect : MonoBehaviour
{
    public Renderer[] GetRenderes()
    {
        return GetComponentsInChildren<Renderer>();
    }

    void Start()
    {
    }

    void OnEnable()
    {

    }

    void OnBecameVisible()
    {
        OutlineSpriteRenderer.Add(this);
    }

    void OnBecameInvisible()
    {
        OutlineSpriteRenderer.Rem(this);
    }

    void OnDisable()
    {
        OutlineSpriteRenderer.Rem(this);
    }

    void OnDestroy()
    {
        OutlineSpriteRenderer.Rem(this);
    }
}
