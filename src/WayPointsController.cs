using UnityEngine;

public class WayPointsController : MonoBehaviour
{

    public static WayPointsController instance
    {
        get;
        private set;
    }

    public WayPoint JobWayPoint;

    // Use this for initialization
    void Start()
    {
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
