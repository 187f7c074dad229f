/*
 * Attacks a map piece's non-player armies one at a time with a spawned knight. AttackMapPiece
 * fills the queue and starts the chain. Each AttackNextArmy call fades out and destroys the
 * previous knight and skips queued armies that are no longer normal or on the piece. It then
 * spawns a knight beside the next army; that knight's strike callback deals the hit, drops the
 * army from the queue and calls AttackNextArmy again until the queue is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class WarryaStorker : MonoBehaviour {
    private List<Army> armiesToAttack;
	private Knight knight;
	private AudioSource audioSource;
	
	public WarryaStorker() {
	}
	
	public void Init() {
		armiesToAttack = new List<Army>();
		
		audioSource = GetComponent<AudioSource>();
        audioSource.volume = PlayerData.SharedInstance.effectsVolume;
	}
	
	public void AttackNextArmy(MapPiece mapPiece) {
		if (knight != null) {
			Knight previousKnight = knight;
			Transform shadow = previousKnight.transform.FindChild("Shadow");
			previousKnight.Run(new FadeToAnimation(shadow, 0.2f, 0));
			previousKnight.Run(new SequenceAnimation(new GenericAnimation[] {
				new FadeToAnimation(previousKnight.transform, 0.2f, 0),
				new BlockAnimation(delegate() {
        			Destroy(previousKnight.gameObject);
        		})
			}));
		}
		
		if (armiesToAttack.Count == 0) {
			return;
		}
		
		Army army = armiesToAttack[0];
		
		// Stale entries are skipped by recursion, one call per removed army.
		if (army.state != Army.State.Normal || !mapPiece.armies.Contains(army)) {
			armiesToAttack.RemoveAt(0);
			
			AttackNextArmy(mapPiece);
		} else {
			GameObject knightObject = (GameObject)Instantiate(Resources.Load("WarryaStorkerKnight"), Vector3.zero, Quaternion.identity);
			knight = knightObject.GetComponent<Knight>();
			
			// The knight stands 21 units to the side given by the sign of the army knight's x
			// scale, and 10 units above it; an army knight at x 100 with positive scale gives x
			// 121.
			float offset = army.knight.transform.localScale.x > 0 ? 1 : -1;
			float x = army.knight.transform.position.x + offset * 21;
			float y = army.knight.transform.position.y + 10;
			
			knight.Init("WarryaStorker", new Vector2(x, y), (army.knight.transform.localScale.x < 0));
	
			Transform shadow = knight.transform.FindChild("Shadow");
			knight.Run(new FadeToAnimation(shadow, 0.2f, 1));
			
			knight.Run(new SequenceAnimation(new GenericAnimation[] {
				new FadeToAnimation(knight.transform, 0.2f, 1),
				new BlockAnimation(delegate() {
					knight.Attack(false, delegate() {
						// A strike whose knight a later call has replaced no longer owns the queue.
						if (knight.gameObject != knightObject) {
							return;
						}
						// Rechecked because the army may have changed state or left the piece
						// during the attack animation.
						if (army.state == Army.State.Normal && mapPiece.armies.Contains(army)) {
							mapPiece.OnArmyHit(DataManager.SharedInstance.factions["Grave"], army, 50, false, HitSource.Warrya);
						}
						
						if (armiesToAttack.Count > 0) {
							armiesToAttack.RemoveAt(0);
						}
						AttackNextArmy(mapPiece);
					}); 
				})
			}));
		}
	}
	
	public bool AttackMapPiece(MapPiece mapPiece) {
		audioSource.Play();
		
        armiesToAttack.Clear();
		
		foreach (Army army in mapPiece.armies) {
            if (army.faction.playerControlled == false && army.state == Army.State.Normal) {
				armiesToAttack.Add(army);
            }
		}
		
		AttackNextArmy(mapPiece);
        
        // Armies leave the queue only in the strike callback, and each collected army is still
        // valid when AttackNextArmy runs, so this is true exactly when at least one enemy army was
        // found.
        return (armiesToAttack.Count > 0);
	}
}
