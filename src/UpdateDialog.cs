/*
 * Reskins a hidden prompt's background and its Yes and No buttons from textures at runtime,
 * reached through a static instance.
 */
using UnityEngine;
using UnityEngine.UI;


public class UpdateDialog : MonoBehaviour {
	public static UpdateDialog instance; //Singleton
	public GameObject YesButton;
	public GameObject NoButton;


	// Use this for initialization
	void Awake () {
		// Set before the object is deactivated, so other code can reach the dialog while it is
		// hidden. Its parent is kept across scene loads.
		instance = this;
		DontDestroyOnLoad (gameObject.transform.parent);
		gameObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
	}

	//Set the background to be the given texture
	public void SetBackgroundImage(Texture2D t) {
		SetImage (gameObject, t);
	}
	//Set the background for the Yes Button to be the given texture
	public void SetYesImage(Texture2D t) {
		SetImage (YesButton, t);
	}
	//Set the background for the No Button to be the given texture
	public void SetNoImage(Texture2D t) {
		SetImage (NoButton, t);
	}
	private void SetImage(GameObject p, Texture2D t){
		// Wraps the whole texture, so a 512 by 256 texture gives Rect(0,0,512,256), with a centred
		// pivot at one pixel per unit. The target must have a Button, and that includes the
		// dialog's own object for the background.
		Sprite s = Sprite.Create (t, new Rect (0f, 0f, t.width, t.height), new Vector2 (0.5f, 0.5f), 1f);
		p.GetComponent<Button> ().image.sprite = s;
	}

}
