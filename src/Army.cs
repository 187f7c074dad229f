/*
 * Moves a group of troops, shown as a knight and a counter, along a chain of paths between map
 * pieces. MoveToMapPiece stores the paths and switches to Moving. Update then steps the knight
 * toward each next point at 120 units per second, feeding a trail and keeping the counter beside
 * it. At the end of each path it decides whether to halt on that path's end piece or carry on,
 * capturing empty pieces of other factions it passes. Stop places the knight on a rally point,
 * with an animated walk when it is the last fight.
 */
using UnityEngine;
using System.Collections.Generic;

public class Army : MonoBehaviour {
	public enum State {
		Normal = 0,
		Moving,
		Dying,
		Dead,
	}

	public AudioClip[] knightMovingAudioClips;
	public AudioClip[] victoryPlayerAudioClips;
	public AudioClip[] victoryEnemyAudioClips;
	public AudioClip battleStartAudioClip;

	public Faction faction;
	public Knight knight;

	public State state;
	public CounterDisplay counter;

	public List<Path> paths;
	public Path currentPath;
	/// <summary>
	/// pointIndex is the point last reached in currentPath, so the knight always heads for
	/// pointIndex+1; pathIndex indexes paths.
	/// </summary>
	public int pathIndex;
	public int pointIndex;

	Trail trail;

	AudioSource audioSource;

	public void Init(Faction faction, Vector2 position, int size) {
		this.faction = faction;

		GameObject trailObject = (GameObject)Instantiate(Resources.Load("Trail"), Vector3.zero, Quaternion.identity);
		trail = trailObject.GetComponent<Trail>();
		trail.Init("KnightTrail", 0.08f, new Vector2(0, -4), 0.5f);

		// The knight starts mirrored when the army spawns left of the camera centre.
		knight.Init(faction.factionId, position, position.x < Camera.main.transform.position.x);

		counter = GetComponent<CounterDisplay>();
		counter.Init(this, size, 0, 999);

		audioSource = GetComponent<AudioSource>();
	}

	public void OnRemove() {
		knight.OnRemove();
		counter.OnRemove();
		Destroy(this.gameObject);
	}

	public void Play(AudioClip audioClip) {
		audioSource.PlayOneShot(audioClip, PlayerData.SharedInstance.effectsVolume);
	}

	public void MoveToMapPiece(List<Path> paths) {
		// An empty path list is ignored and the army keeps its current state.
		if (paths.Count == 0) {
			return;
		}

		knight.StartWalking();
		
		this.paths = paths;
		pathIndex = 0;
		currentPath = paths[pathIndex];
		pointIndex = 0;
		state = State.Moving;
	}

	public void Stop(MapPiece mapPiece, bool isLastFight) {
		bool flipHorizontal = mapPiece.rallyPoint.rallyPointPosition.x < Camera.main.transform.position.x;

		if (isLastFight) {
			// With a single segment the offset is 0; otherwise it is (segment index - 1) * 320,
			// for example -320 for index 0 and 320 for index 2. The walk targets the rally point
			// shifted by that offset and 2 units down, and the block afterwards snaps the knight
			// onto the rally point itself.
			float offset = mapPiece.mapSegment.map.mapSegments.Count == 1 ? 0 : (mapPiece.mapSegment.map.mapSegments.IndexOf(mapPiece.mapSegment)-1)*320;
			knight.Run(new SequenceAnimation(knight.transform, new GenericAnimation[] {
				new TranslateToAnimation(knight.transform, 1, new Vector2(mapPiece.rallyPoint.rallyPointPosition.x, mapPiece.rallyPoint.rallyPointPosition.y + offset - 2)),
				new BlockAnimation(delegate() {
					knight.gameObject.layer = LayerMask.NameToLayer("Default");
					knight.GetComponent<SpriteRenderer>().sortingLayerName = "Knights";
					knight.GetComponent<SpriteRenderer>().sortingOrder = 1;
					
					knight.transform.position = mapPiece.rallyPoint.rallyPointPosition;
					knight.AdjustPosition(flipHorizontal);
					
					counter.CalculatePosition();
					// The counter text is unhidden only on this last-fight path, once the walk-in
					// ends.
					counter.text.hidden = false;

					knight.Stop(flipHorizontal, true);
				})
			}));
		}
		else {
			knight.transform.position = mapPiece.rallyPoint.rallyPointPosition;
			knight.AdjustPosition(flipHorizontal);

			counter.CalculatePosition();
			knight.Stop(flipHorizontal, true);
		}
		
		// State becomes Normal at once, even while the last-fight animation is still running.
		state = State.Normal;
	}

	void Update() {
		switch (state) {
		case State.Moving: {
			Vector2 point = currentPath.points[pointIndex+1];

			Vector2 v = point - (Vector2)knight.transform.position;
			// An arrival radius of 2 matches one frame's move at 60 fps (120 * 1/60 = 2 units).
			if (v.magnitude < 2) {
				pointIndex = pointIndex + 1;
				if (pointIndex == currentPath.points.Count - 1) {
					// Snapping to the exact endpoint removes the up-to-2-unit gap left by the
					// arrival radius.
					knight.transform.position = currentPath.points[currentPath.points.Count-1];
					counter.CalculatePosition();

					pathIndex = pathIndex+1;
					Path nextPath = null;

					// The army stops when there are no more paths. It also stops if the end piece
					// is not Normal, if another faction's armies hold it, or if the segment
					// reports an enemy army on the next path.
					bool stop = pathIndex == paths.Count;
					if (!stop) {
						nextPath = paths[pathIndex];

						stop = currentPath.endMapPiece.state != MapPiece.State.Normal || (currentPath.endMapPiece.faction != faction && currentPath.endMapPiece.armies.Count > 0);
						if (!stop) {
							stop = currentPath.endMapPiece.mapSegment.HasEnemyArmyOnPath(nextPath, this);
						}
					}

					if (stop) {
						Stop(currentPath.endMapPiece, false);
						state = State.Normal;
						// OnArrivalcalled is preceded by Stop so the knight is already placed on
						// the rally point; currentPath is cleared because movement has ended.
						currentPath.endMapPiece.OnArmyArrival(this);

						currentPath = null;
					}
					else {
						// Passing through an empty piece of another faction claims it, and the map
						// checks whether that ends the game.
						if (currentPath.endMapPiece.faction != faction && currentPath.endMapPiece.armies.Count == 0) {
							currentPath.endMapPiece.SetFaction(faction);
                            currentPath.endMapPiece.mapSegment.map.CheckEnd(currentPath.endMapPiece);
						}

						pointIndex = 0;
						if (nextPath != null) {
							currentPath = nextPath;
						}
					}
				}
			}
			else {
				if (trail != null) {
					// The trail receives the raw, unscaled direction to the point.
					trail.UpdateTrail(knight.transform.position, v);
				}

				// The step is scaled by frame time, so the speed is 120 units per second whatever
				// the frame rate.
				v = v.normalized * 120 * Time.deltaTime;

				knight.transform.position = (Vector2)knight.transform.position + v;
				knight.SetFlipHorizontal(knight.transform.position.x < point.x, false);
				counter.CalculatePosition();
			}
			break;
		}
		}
	}
}
