/*
 * Deactivates its GameObject on the fourth Update, after three counted frames.
 */
using UnityEngine;

public class ShopRenders : MonoBehaviour {
    int m_Count = 3;

    void Start(){
    }

    void Update() {
        if((m_Count--) == 0) {
            gameObject.SetActive(false);
        }
    }
}
