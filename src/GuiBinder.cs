/*
 * Spawns one copy of a GUI prefab under the scene GUI root on Init, moves it each frame to this
 * object's screen position, and destroys it along with this object.
 */
using UnityEngine;

public class GuiBinder : MonoBehaviour {

	public GameObject m_GuiPrefab;

	public void Init(){
		if (gui == null && m_GuiPrefab != null){
			gui = Instantiate(m_GuiPrefab);

			gui.transform.parent = BehaviourSingleton<SceneGui>.instance.transform;
			gui.transform.localScale = new Vector3(1, 1, 1);
			// As the first sibling it is drawn behind the root's other children.
			gui.transform.SetAsFirstSibling();
		}
	}

	public GameObject gui { get; private set; }

	public void DestroyGui(){
		if (gui != null){
			Destroy(gui);
			gui = null;
		}
	}

	void Update(){
		if (gui != null){
			// Pixel screen coordinates are set directly as the GUI's world position.
			gui.transform.position = Camera.main.WorldToScreenPoint(transform.position); 
		}
	}

	void OnDestroy(){
		DestroyGui();
	}
}
