/*
 * Creates the cloud prefab chosen by typeIndex at the given position, parents it to this object
 * and sways it sideways.
 */
using UnityEngine;

public class WorldMapClouds : AnimatedBehaviour {
	
	public int typeIndex;
	public Vector2 position;
	public int movementX;

	private Transform cloudsTransform;
	
	public void Start() {
		base.Init();
		
		GameObject cloudsGo = (GameObject) Instantiate(Resources.Load("WorldMapClouds" + typeIndex), position, Quaternion.identity);
		cloudsTransform = cloudsGo.transform;
		cloudsTransform.parent = transform;
		
		// The clouds move movementX units over 4 seconds, wait a second, move back over 4 seconds
		// and wait again, so each pass ends where it began.
		Run(new SequenceAnimation(cloudsTransform, true,
	                          new TranslateByAnimation(cloudsTransform, 4, new Vector2(movementX, 0)),
	                          new DelayAnimation(1),
	                          new TranslateByAnimation(cloudsTransform, 4, new Vector2(-movementX, 0)),
                          new DelayAnimation(1)));
	}
}
