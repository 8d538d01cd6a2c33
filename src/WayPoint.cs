using UnityEngine;

[ExecuteInEditMode]
public class WayPoint : MonoBehaviour
{
    [HideInInspector]
    public Npc Holder;
    public Color Color = Color.magenta;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color;
        Gizmos.DrawWireSphere(transform.position, 0.2f);
    }
}
