/*
 * Shows the selected character body as a child of this object, rebuilding it only when the
 * selected body id has changed.
 */
using UnityEngine;

public class MenuChar : MonoBehaviour {
	private Body body;
	private string lastBodyid;
	private static MenuChar menuChar;
	public static MenuChar Instance() {
		return menuChar;
	}
	
	void Awake(){
		menuChar = this;
	}

	// Use this for initialization
	void Start () {
		SetupMenuCharacter();
	}
	public void SetupMenuCharacter() {
		// Only the first body created is turned 90 degrees about its up axis; later ones keep the
		// previous body's facing.
		bool wasEmpty = body == null;
		string nextBodyId = Body.SelectedBodyId();
		string nextHeadId = Head.SelectedHeadId();
		// Nothing is rebuilt when the id matches and the body still exists.
		if (lastBodyid == nextBodyId && body != null) return;
		
		Vector3 forward = body != null ? body.transform.forward : Vector3.forward;
		// If we had body, kill it
		if (body != null)
			Destroy(body.gameObject);
		
		// Make new body
		body = Body.Create(nextBodyId);
		body.transform.position = transform.position;
		body.transform.parent = gameObject.transform;
		body.transform.forward = forward;
		body.transform.localScale = new Vector3(1, 1, 1);
		if (wasEmpty) 
			body.transform.Rotate(body.transform.up, 90f);
		lastBodyid = nextBodyId;
	}
	
	public void SetSwatchColors(	) {
	}
		
	public void BodySwatchPressed(int i) {
	}
	
	public void HeadSwatchPressed(int i) {
	}
	
	public void SkinSwatchPressed(int i) {
	}
}
