/*
 * When the object wakes, loads an image from the Android package's assets folder through a jar
 * URL. It turns the image into a point-filtered sprite with a centred pivot and 1 pixel per unit.
 */
using UnityEngine;
using System.Collections;

public class SpriteTextureLoader : MonoBehaviour
{
	public string imageName;

	private IEnumerator LoadSprite()
	{
		string url = "jar:file://" + Application.dataPath + "!/assets/" + imageName;
		WWW www = new WWW(url);
		yield return www;
		Texture2D texture = www.textureNonReadable;
		texture.filterMode = FilterMode.Point;
		GetComponent<SpriteRenderer>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
	}

	void Awake()
	{
		StartCoroutine(LoadSprite());
	}
}
