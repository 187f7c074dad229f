/*
 * Runs one arrow, owned by an Archer and aimed at one map piece. Shoot arms it only when that
 * piece has an army on the other side of the player/non-player divide and is neither dying nor the
 * segment's final piece. The arrow then waits 0.9 seconds in Ready, computes a ballistic launch,
 * and flies along a parabola from the archer for about 1.5 seconds. Landing within 10 units of the
 * rally point reports the hit to the map piece and hides the arrow.
 */
using UnityEngine;

public class Arrow : MonoBehaviour {
	/// <summary>
	/// Gravity in units per second squared; it is negative so the flight curves downward.
	/// </summary>
	private const float g = -180;
	const float duration = 1.5f;

	private enum State{
		Hidden = 0,
		Ready,
		Flying
	}

	AudioSource audioSource;

	Archer archer;
	MapPiece mapPiece;
	Transform sprite;
	State state;

	Vector2 target;
	Vector2 initialVelocity;

	float timeSinceShot;
	float timeSinceFlight;

	public void Init(Archer archer, Faction faction, MapPiece mapPiece) {
		this.archer = archer;
		this.mapPiece = mapPiece;

		sprite = transform.FindChild("Sprite");

		audioSource = GetComponent<AudioSource>();
		audioSource.volume = PlayerData.SharedInstance.effectsVolume;
	}

	public void InvertDirection() {
		transform.localScale = new Vector3(-1, sprite.localScale.y, sprite.localScale.z);
	}

	public bool Shoot() {
		if (mapPiece.state == MapPiece.State.Dying || mapPiece.armies.Count == 0 || mapPiece == mapPiece.mapSegment.finalMapPiece) {
			return false;
		}
		
		Army army = mapPiece.armies[0];
		// Only playerControlled is compared, so an archer never targets an army on its own side of
		// the player/non-player divide, even one of a different faction.
		if (army.faction.playerControlled == archer.faction.playerControlled) {
			return false;
		}

		transform.position = archer.transform.position;
		transform.rotation = Quaternion.identity;

		state = State.Ready;

		return true;
	}
	
	public void Update() {
		switch (state) {
			case State.Ready: {
				timeSinceShot += Time.deltaTime;
				if (timeSinceShot >= 0.9f) {
					sprite.GetComponent<SpriteRenderer>().color = Color.white;
					// The target sits 7 units right and up of the rally point, about 9.9 units
					// away, which is inside the 10-unit hit radius used in Flying.
					target = new Vector2(mapPiece.rallyPoint.rallyPointPosition.x+7, mapPiece.rallyPoint.rallyPointPosition.y+7);
					// Initial velocity is chosen so the parabola under g reaches target at t =
					// duration; vy = (dy - g*t²/2)/t.
					initialVelocity = new Vector2((target.x-archer.transform.position.x)/duration, (target.y-0.5f*g*duration*duration-archer.transform.position.y)/duration);
					timeSinceFlight = 0f;
					timeSinceShot = 0f;
					audioSource.Play();
					// Launching the arrow ends the archer's shooting animation.
					archer.EndShot();
					state = State.Flying;
				}
				break;
			}
			case State.Flying: {
				timeSinceFlight += Time.deltaTime;
				// Position is computed in closed form from flight time rather than accumulated
				// each frame. At t = duration this formula gives exactly the target.
				transform.position = new Vector2(archer.transform.position.x + initialVelocity.x*timeSinceFlight, archer.transform.position.y + 0.5f*g*timeSinceFlight*timeSinceFlight + initialVelocity.y*timeSinceFlight);

				// Turns the arrow a quarter turn across the flight, this frame's share of it, so it
				// points down as it lands.
				transform.Rotate(new Vector3(0, 0, ((transform.localScale.x>0)?90:-90)*Time.deltaTime/duration));

				// Flight has no time limit; the arrow stays Flying until it comes within 10 units
				// of the rally point.
				if (Vector2.Distance(transform.position, mapPiece.rallyPoint.rallyPointPosition) < 10) {
					mapPiece.OnArrowHit(archer.faction);
					sprite.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
					state = State.Hidden;
				}
				break;
			}
		}
	}
}
