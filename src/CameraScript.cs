using UnityEngine;
using UnityEngine.InputSystem;

[System.Serializable]
public class CameraScript : MonoBehaviour
{
	public Vector3 OriginalPosition;
	public Quaternion OriginalRotation;
	// Use this for initialization
	public virtual void  Start (){
		
		OriginalPosition = transform.position;
		OriginalRotation = transform.rotation;
		
	
	}
	
	public Animator animat;
	// Update is called once per frame
	public virtual void  Update (){
		
		// A new Invoke is queued every frame with that frame's scroll, so each frame's zoom is applied
		// 0.6 s later, which also covers the intro delay.
		defilements.Enqueue(Mouse.current == null ? 0f : Mouse.current.scroll.ReadValue().y);
		Invoke("AppelMoletteSourisPOurZoom" , 0.6f);
	
		
	}

	
	//Script permettant de Zoomer uniquement
	public float ZoomAmount;
	public float MaxToClamp = 10;
	public float ROTSpeed = 10;
	private readonly System.Collections.Generic.Queue<float> defilements = new System.Collections.Generic.Queue<float>();
	public  void  AppelMoletteSourisPOurZoom (){
		float zoomDelta =
			defilements.Count == 0 ? 0f : defilements.Dequeue() * 0.001f;

		float zoomAvant = ZoomAmount;
		ZoomAmount += zoomDelta ;
		ZoomAmount = Mathf.Clamp(ZoomAmount , -MaxToClamp , MaxToClamp );
		// The move is limited to the room left before the ±MaxToClamp bound. Once that bound is
		// reached, scrolling further outward moves the camera by 0.
		var limitedMove = Mathf.Abs(ZoomAmount - zoomAvant);
		gameObject.transform.Translate(0 , 0 ,  limitedMove * ROTSpeed * Mathf.Sign(zoomDelta)  );

		
	}
	
	//Apres le Jeu avec Parabole on change seulement le Clampage pour finir l'animation
	public virtual void  CameraAnimEnds (){
		
		// This fails with an exception if the camera has no Animator. Disabling the Animator keeps
		// it from overriding the position set below.
		animat = (Animator) GetComponent("Animator");
		
		animat.enabled = false;
		
		
		var vec = transform.position;
		vec.x = 0.34f;
		transform.position = vec ;
		
		var vec2 = transform.position;
		vec2.y = 2.94f;
		transform.position = vec2;
		
		var vec3 = transform.position;
		vec3.z = -3.5f;
		transform.position = vec3;
		
		Debug.Log("Fin de l'animation de la Caméra");
	}
}
