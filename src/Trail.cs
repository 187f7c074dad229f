/*
 * Leaves a trail of sprites behind a moving object. Init loads seven copies of a named prefab into
 * a hidden pool; each UpdateTrail call, once the spawn interval has passed, places the next one at
 * the position, then shrinks and hides it. The pool is reused in turn, so at most seven sprites
 * show at once.
 */
using UnityEngine;

public class Trail : AnimatedBehaviour {
    private GameObject[] sprites;
    private int trailIndex;
    private float timeSinceLastSpawn;
    
    private float spawnInterval;
    private Vector2 spawnOffset;
    private float fadeDuration;
    
    public void Init(string spriteName, float spawnInterval, Vector2 spawnOffset, float fadeDuration) {
    	base.Init();
    	
    	this.spawnInterval = spawnInterval;
    	this.spawnOffset = spawnOffset;
    	this.fadeDuration = fadeDuration;
    
    	sprites = new GameObject[7];
    	
    	for (int i = 0; i < 7; i++) {
			GameObject sprite = (GameObject)Instantiate(Resources.Load(spriteName), Vector3.zero, Quaternion.identity);
			SpriteRenderer spriteRenderer = sprite.GetComponent<SpriteRenderer>();
			spriteRenderer.color = new Color(1, 1, 1, 0);
			spriteRenderer.sprite.texture.filterMode = FilterMode.Bilinear;
            sprite.SetActive(false);
            sprites[i] = sprite;
        }
        
    	timeSinceLastSpawn = 0;
    }
    
    public void UpdateTrail(Vector2 position, Vector2 direction) {
        timeSinceLastSpawn += Time.deltaTime;

        // At most one sprite spawns per call and the timer resets to 0, so leftover time is
        // dropped: with an interval of 0.1 and a 0.15 s frame, 0.05 s is lost.
        if (timeSinceLastSpawn >= spawnInterval) {
            GameObject sprite = sprites[trailIndex];
            sprite.transform.position = new Vector2(position.x + spawnOffset.x, position.y + spawnOffset.y);
            // Scale is reset before the flip check, so a flip from the sprite's last use does not
            // carry over; a downward direction mirrors it vertically.
            sprite.transform.localScale = Vector3.one;
            sprite.GetComponent<SpriteRenderer>().color = Color.white;
            sprite.SetActive(true);
            
            if (direction.y < 0) {
				sprite.transform.localScale = new Vector3(sprite.transform.localScale.x, -1, sprite.transform.localScale.z);
			}
            
            Run(new SequenceAnimation(new GenericAnimation[] {
            new ScaleAnimation(sprite.transform, fadeDuration, 0.01f),
            new BlockAnimation(delegate() {
            	sprite.SetActive(false);
            })
            }));
            
            trailIndex ++;

            // Wraps the index so the pool is reused in order from 0 to 6.
            if (trailIndex == 7) {
                trailIndex = 0;
            }
            
            timeSinceLastSpawn = 0;
        }
    }
}
