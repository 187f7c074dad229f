/*
 * A map territory that holds a list of armies, grows them while idle, sends them along paths and
 * settles fights between them. Arriving armies come in through OnArmyArrival. An arrival either
 * merges into a same-faction army or joins the list, and a second alive army switches the piece to
 * Fighting. In Fighting, Update deals damage every 0.3 s through HitArmy, and OnArmyDying hands
 * the piece to the last side standing. CleanFight and the end of Update then remove dead armies
 * and return the piece to Normal. The state field and the armies list are also read by
 * MapPieceArmyDisplay, which stages the fight on screen.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MapPiece : MonoBehaviour
{
	/// <summary>
	/// Normal becomes Fighting when a second alive army is present. Fighting becomes EndingFight
	/// once one alive army is left, and cleanup returns it to Normal. Dying is set when the only
	/// army on the piece is killed by OnArmyHit.
	/// </summary>
	public enum State { Normal, Fighting, EndingFight, Dying }
	private const int DEFAULT_OPACITY = 80;
	private const int SELECTED_OPACITY = 130;
	public MapSegment mapSegment;
	public int index;
	public string type;
	public RallyPoint rallyPoint;
	public MapPieceArmyDisplay armyFightDisplay;
	public List<Path> paths;
	public List<Army> armies;
	public State state;
	/// <summary>
	/// Grows with Time.deltaTime every frame and is reset when a decision or fight tick runs.
	/// </summary>
	private float timeSinceLastUpdate;
	/// <summary>
	/// Delay before the next AI decision in the Normal state; it is redrawn after each decision.
	/// </summary>
	private float nextDecisionInterval;
	public Faction faction;

	public void Init (MapSegment mapSegment, int index, Faction faction, Vector2 rallyPointPosition, int armySize, string type)
	{
		this.mapSegment = mapSegment;
		this.index = index;
		this.type = type;

		// The rally point must exist before SetFaction, which forwards the faction to it.
		rallyPoint = gameObject.AddComponent<RallyPoint>();
		rallyPoint.Init(rallyPointPosition, faction);
		this.SetFaction(faction);

		paths = new List<Path>();
		armies = new List<Army>();

		armyFightDisplay = new MapPieceArmyDisplay();
		armyFightDisplay.Init(this);

		// The first AI decision may come after half a second, though Update also waits for 3.5 s
		// of game time.
		nextDecisionInterval = 0.5f;
	}

	public void SetFaction (Faction faction)
	{
		this.faction = faction;
		rallyPoint.SetFaction(faction);
	}

	/// <summary>
	/// Clears armies left over from an earlier fight, chosen by the piece's state. When a new army
	/// arrives during Fighting, only dying or dead armies of the arriving faction are dropped, so
	/// OnArmyArrival cannot merge the newcomer into a dying stack. EndingFight (except on the final
	/// piece) drops every dying or dead army, stops the survivor and returns to Normal. Dying
	/// removes the first army and returns to Normal.
	/// </summary>
	private void CleanFight (Army newArmy)
	{
		if (state == State.Fighting && newArmy != null)
		{
			for (int i = 0; i < armies.Count; i++)
			{
				Army army = armies[i];
				if (army.state == Army.State.Dying || army.state == Army.State.Dead)
				{
					// remove dying and dead, if they're from the same faction as the new army
					if (newArmy.faction.factionId == army.faction.factionId)
					{
						army.OnRemove();
						armies.RemoveAt(i);
						// Stepping back keeps the loop on the element that shifted into this slot.
						i--;
					}
				}
			}
		}
		else if (state == State.EndingFight && mapSegment.finalMapPiece != this)
		{
			for (int i = 0; i < armies.Count; i++)
			{
				Army army = armies[i];
				if (army.state == Army.State.Dying || army.state == Army.State.Dead)
				{
					army.OnRemove();
					armies.RemoveAt(i);
					i--;
				}
			}

			if (armies.Count > 0)
			{
				Army army = armies[0];
				army.Stop(this, false);
			}
			state = State.Normal;
		}
		else if (state == State.Dying)
		{
			if (armies.Count > 0)
			{
				Army army = armies[0];
				army.OnRemove();
				armies.Remove(army);
			}

			state = State.Normal;
		}
	}

	/// <summary>
	/// Returns false only when the piece has no army or no path exists. A busy army or an enemy
	/// already on the first path still returns true, but nothing moves.
	/// </summary>
	public bool MoveArmy (MapPiece endMapPiece)
	{
		if (armies.Count == 0)
		{
			return false;
		}

		Army army = armies[0];
		if (army.state != Army.State.Normal)
		{
			return true; // return true so that we don't loop forever
		}

		// With a null argument only the EndingFight and Dying cleanups can run.
		CleanFight(null);

		PathFinder pathFinder = new PathFinder();
		pathFinder.Init(army.faction);

		List<Path> pathsToEndMapPiece = pathFinder.FindPathFrom(this, endMapPiece);
		if (pathsToEndMapPiece.Count == 0)
		{
			return false;
		}

		// Only the first leg is checked for enemy traffic.
		Path nextPath = pathsToEndMapPiece[0];
		if (!mapSegment.HasEnemyArmyOnPath(nextPath, army))
		{
			// The army leaves this piece's list and is held by the segment until OnArmyArrival
			// removes it there.
			armies.Remove(army);
			mapSegment.movingArmies.Add(army);

			army.MoveToMapPiece(pathsToEndMapPiece);
			if (army.faction.playerControlled)
			{
				// Random.Range with ints excludes the upper bound, so the index is 0 to 2 and
				// three clips are needed.
				army.Play(army.knightMovingAudioClips[UnityEngine.Random.Range(0, 3)]);
			}
		}

		return true;
	}

	public void OnArmyArrival (Army newArmy)
	{
		mapSegment.map.HideRallyPointOrigin(this);
		mapSegment.movingArmies.Remove(newArmy);

		// Cleanup runs first so that the merge search below skips dead or dying armies of the same
		// faction.
		CleanFight(newArmy);

		bool found = false;
		foreach (Army army in armies)
		{
			// if it already has an army from the same faction, add to it
			if (army.faction == newArmy.faction)
			{
				// Merging adds the newcomer's count to the existing army and then discards the
				// newcomer.
				army.counter.Add(newArmy.counter.value);
				found = true;
				break;
			}
		}

		if (!found)
		{
			if (newArmy.faction.playerControlled)
			{
				// Player armies go to the front, so MoveArmy and cleanup act on them first.
				armies.Insert(0, newArmy);
			}
			else
			{
				armies.Add(newArmy);
			}
		}
		else
		{
			newArmy.OnRemove();
		}

		List<Army> aliveArmies = GetAliveArmies();
		if (aliveArmies.Count > 1)
		{
			if (state == State.Normal)
			{
				state = State.Fighting;
			}

			// The fight display is rebuilt only for a newly added army, not for a merge.
			if (state == State.Fighting && found == false)
			{
				armyFightDisplay.Create();
			}
		}
		else
		{
			if (faction.playerControlled) timeSinceLastUpdate = 0;
			// With a single alive army the piece is captured. For example, a player army of 10
			// reaching an empty enemy piece is inserted, becomes the only alive army, and the
			// piece changes faction before CheckEnd runs.
			if (faction != newArmy.faction)
			{
				if (!newArmy.faction.playerControlled && faction.playerControlled && mapSegment.map.challenge != null && mapSegment.map.challenge is FlagChallenge)
				{
					FlagChallenge flagChallenge = (FlagChallenge)mapSegment.map.challenge;
					flagChallenge.OnFlagLost(this);
				}
				SetFaction(newArmy.faction);
				mapSegment.map.CheckEnd(this);
			}
		}
	}

	/// <summary>
	/// Damage applies only when the hit army and the attacker differ in player control. The method
	/// returns true only when the army is brought to zero. If it was the piece's only army, the
	/// piece goes Dying until the knight's death callback removes it. Otherwise OnArmyDying settles
	/// who holds the piece.
	/// </summary>
	public bool OnArmyHit (Faction attackingFaction, Army army, int damage, bool attackFirst, HitSource hitSource)
	{
		if (army.faction.playerControlled != attackingFaction.playerControlled)
		{
			if (!HitArmy(army, damage, hitSource))
			{
				if (armies.Count == 1)
				{
					state = State.Dying;
					army.knight.Die(false, delegate() {
						army.OnRemove();
						armies.Remove(army);
						state = State.Normal;
					});
				}
				else
				{
					OnArmyDying(army, attackFirst);
				}

				return true;
			}
		}

		return false;
	}
	
	public void OnArrowHit (Faction faction)
	{
		if (state == State.Dying) return;

		// Surviving hits return false and the loop goes on, so one arrow can damage several
		// opposing armies; it stops at the first army it kills.
		for (int i = 0; i < armies.Count; i++)
		{
			Army army = armies[i];
			if (OnArmyHit(faction, army, 25, false, HitSource.Archer)) // Hit attacking army
			{
				break; // break so that further flying arrows don't find another faction
			}
		}
	}

	/// <summary>
	/// Only in Normal. An empty piece first gets a fresh army of its own faction, loaded as the
	/// factionId + "Army" resource with a count of 0. Every army then gains 2, so an empty piece
	/// shows 2 after one call.
	/// </summary>
	public void GrowPopulation ()
	{
		if (state != State.Normal) return;

		if (armies.Count == 0)
		{
			GameObject armyGameObject = (GameObject) Instantiate(Resources.Load(faction.factionId + "Army"), Vector3.zero, Quaternion.identity);
			Army army = armyGameObject.GetComponent<Army>();
			army.Init(faction, rallyPoint.rallyPointPosition, 0);
			armies.Add(army);
		}

		foreach (Army army in armies)
		{
			army.counter.Add(2);
		}
	}

	/// <summary>
	/// One entry per outgoing path, so two paths to the same piece give that piece twice.
	/// </summary>
	public List<MapPiece> GetLinkedMapPieces ()
	{
		List<MapPiece> linkedMapPieces = new List<MapPiece>();
		foreach (Path path in paths)
		{
			linkedMapPieces.Add(path.endMapPiece);
		}
		return linkedMapPieces;
	}

	/// <summary>
	/// Only Dying armies are left out; armies already in the Dead state are still counted.
	/// </summary>
	private List<Army> GetAliveArmies ()
	{
		List<Army> aliveArmies = new List<Army>();
		foreach (Army army in armies)
		{
			if (army.state != Army.State.Dying)
			{
				aliveArmies.Add(army);
			}
		}
		return aliveArmies;
	}

	/// <summary>
	/// Returns false when the army is wiped out. Losses are capped at the troops the army had: 10
	/// troops taking 25 damage go to -15, count as 10 killed and are clamped to 0. Player losses
	/// feed troopsLost, the archer and warrya subtotals and the challenge callbacks; AI losses feed
	/// enemiesKilled.
	/// </summary>
	private bool HitArmy (Army army, int damage, HitSource hitSource)
	{
		int beforeHit = army.counter.value;
		army.counter.Add(-damage);

		int amountKilled;
		if (army.counter.value >= 0)
		{
			amountKilled = beforeHit - army.counter.value;
		}
		else
		{
			amountKilled = beforeHit;
		}

		if (army.faction.playerControlled)
		{
			mapSegment.map.mapStats.troopsLost += amountKilled;

			if (hitSource == HitSource.Archer) // archer hit
			{
				mapSegment.map.mapStats.archerKills += amountKilled;
				if (mapSegment.map.challenge != null && mapSegment.map.challenge is ArcherChallenge)
				{
					ArcherChallenge archerChallenge = (ArcherChallenge)mapSegment.map.challenge;
					archerChallenge.OnArcherHit(this);
				}
			}
			else if (hitSource == HitSource.Warrya) // warrya hit
			{
				mapSegment.map.mapStats.warryaKills += amountKilled;
			}

			if (mapSegment.map.challenge != null && mapSegment.map.challenge is TroopChallenge)
			{
				TroopChallenge troopChallenge = (TroopChallenge)mapSegment.map.challenge;
				troopChallenge.OnTroopLost(this, mapSegment.map.mapStats.troopsLost);
			}
		}
		else
		{
			mapSegment.map.mapStats.enemiesKilled += amountKilled;
		}

		if (army.counter.value <= 0)
		{
			army.counter.value = 0;
			return false;
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// Marks the army Dying. When exactly one alive army is left, that army takes the piece and
	/// becomes Normal, and CheckEnd decides whether this was the last fight. Victory sounds play
	/// only when it was not. The piece then waits in EndingFight for cleanup.
	/// </summary>
	private void OnArmyDying (Army dyingArmy, bool attackFirst)
	{
		dyingArmy.state = Army.State.Dying;

		List<Army> aliveArmies = GetAliveArmies ();
		bool isLastFight;
		if (aliveArmies.Count == 1)
		{
			Army attackingArmy = aliveArmies[0];
			// Whether the piece was the player's before the winner takes it.
			bool wasPlayerPiece = faction.playerControlled;
			if (attackingArmy.faction != faction)
			{
				SetFaction(attackingArmy.faction);
			}
			attackingArmy.state = Army.State.Normal;

			isLastFight = mapSegment.map.CheckEnd(this);
			if (!isLastFight)
			{
				if (attackingArmy.faction.playerControlled)
				{
					attackingArmy.Play(attackingArmy.victoryPlayerAudioClips[UnityEngine.Random.Range(0, 3)]);
				}
				else
				{
					attackingArmy.Play(attackingArmy.victoryEnemyAudioClips[UnityEngine.Random.Range(0, 3)]);

					if (dyingArmy.faction.playerControlled && wasPlayerPiece && mapSegment.map.challenge != null && mapSegment.map.challenge is FlagChallenge)
					{
						FlagChallenge flagChallenge = (FlagChallenge)mapSegment.map.challenge;
						flagChallenge.OnFlagLost(this);
					}
				}
			}

			state = State.EndingFight;
		}
		else
		{
			isLastFight = false;
		}

		// The display gets isLastFight to choose between a normal death and the close-up finale.
		armyFightDisplay.OnArmyDying(dyingArmy, isLastFight, attackFirst);
	}

	public void Update()
	{
		timeSinceLastUpdate += Time.deltaTime;

		switch (state)
		{
		case State.Normal:
			// Only AI pieces decide. The early return skips the timer reset, so the decision runs
			// as soon as every condition allows it.
			if (faction.playerControlled || timeSinceLastUpdate < nextDecisionInterval || mapSegment.map.topBar.timeElapsed < 3.5f ||
			    mapSegment.map.mission.mapId == "Tutorial1" || mapSegment.map.state != Map.State.Normal) // give some time for player to see what's going on at the map
			{
				return;
			}

			if (armies.Count > 0)
			{
				Army army = armies[0];
				
				// Own-faction armies found on inspected targets are added to this total and never
				// taken away. For example, own 8 plus an allied 5 on the target beats an enemy 10,
				// because 13 > 10.
				int armyStrength = army.counter.value;
				bool moved = false;
				MapPiece mapPieceWithAllied = null;

				List<MapPiece> linkedMapPieces = GetLinkedMapPieces();
				while (linkedMapPieces.Count > 0)
				{
					// Targets are drawn at random without replacement: each one is removed below,
					// so every linked piece is looked at once at most.
					MapPiece mapPiece = linkedMapPieces[UnityEngine.Random.Range(0, linkedMapPieces.Count)];
					if (mapPiece.faction != faction) // is enemy
					{
						int enemyStrength = 0;
						foreach (Army armyPiece in mapPiece.armies)
						{
							if (armyPiece.faction == faction) // own army
							{
								armyStrength += armyPiece.counter.value;
							}
							else
							{
								enemyStrength += armyPiece.counter.value;
							}
						}

						if (armyStrength > enemyStrength)
						{
							MoveArmy(mapPiece);
							moved = true;
							break;
						}
					}

					// store one piece for future decision
					if (mapPieceWithAllied == null && mapPiece.armies.Count > 1)
					{
						mapPieceWithAllied = mapPiece;
					}

					linkedMapPieces.Remove(mapPiece);
				}

				// move towards combine armies with allies
				if (!moved && mapPieceWithAllied != null)
				{
					Difficulty difficulty = PlayerData.SharedInstance.GetDifficulty(mapSegment.map);
					// On Normal difficulty an army helps allies only when it has more than 5
					// troops.
					if (difficulty != Difficulty.Normal || army.counter.value > 5) // help allies if not in normal
					{
						foreach (Army armyPiece in mapPieceWithAllied.armies)
						{
							if (armyPiece.faction == faction) // own army
							{
								MoveArmy(mapPieceWithAllied);
								moved = true;
								break;
							}
						}
					}
				}

				// move towards player border
				if (!moved && mapSegment.timeSinceLastMoveToBorder >= mapSegment.nextMoveToBorderInterval)
				{
					foreach (MapPiece otherMapPiece in mapSegment.mapPieces)
					{
						if (otherMapPiece.index != index && !otherMapPiece.faction.playerControlled) // enemy
						{
							foreach (Path path in otherMapPiece.paths)
							{
								if (path.endMapPiece.faction.playerControlled) // enemy that has a path going by a player map piece
								{
									if (MoveArmy(otherMapPiece))
									{
										mapSegment.timeSinceLastMoveToBorder = 0;
										break;
									}
								}
							}
						}
					}
				}
			}

			timeSinceLastUpdate = 0;
			// The integer Random.Range gives 0 to 3, so the next decision comes 3 to 6 seconds
			// later.
			nextDecisionInterval = (3f + UnityEngine.Random.Range(0, 4)); // wait between 3s and 6s
			break;
		case State.Fighting:
			if (timeSinceLastUpdate < 0.3f) break;

			timeSinceLastUpdate = 0f;

			// The total is taken once before any hits, so every army in a tick is damaged against
			// the same pre-tick strengths.
			int totalArmyStrength = 0;
			foreach (Army army in armies)
			{
				totalArmyStrength += army.counter.value;
			}

			foreach (Army army in armies)
			{
				if (army.state != Army.State.Normal || army.counter.value <= 0 || totalArmyStrength <= 0) continue;

				// damage = total strength / army strength * total strength / 500, rounded, plus a random value between -1 and 1
				int damage = (int)((float)totalArmyStrength / army.counter.value * totalArmyStrength / 500 + 0.5f) + UnityEngine.Random.Range(0, 3) - 1;
				if (damage > 0)
				{
					if (!HitArmy(army, damage, HitSource.Army))
					{
						OnArmyDying(army, true);
						// Only one army can die per tick.
						break;
					}
				}
			}
			break;
		case State.EndingFight:
			break;
		case State.Dying:
			break;
		}

		// Runs after every non-Normal frame. It removes armies that reached Dead, which happens
		// when a death animation ends.
		if (state != State.Normal)
		{
			// remove dead, for when a Knight has just arrived from exile. without it, the knight would be in exile state forever because the fight wouldn't be set properly
			bool foundDead = false;
			bool foundDying = false;
			for (int i = 0; i < armies.Count; i++)
			{
				Army army = armies[i];
				if (army.state == Army.State.Dead)
				{
					army.OnRemove();
					armies.RemoveAt(i);
					foundDead = true;
					i--;
				}
				else if (!foundDying && army.state == Army.State.Dying)
				{
					foundDying = true;
				}
			}

			// check for endings that might have gone without validation
			List<Army> aliveArmies = GetAliveArmies ();
			if (aliveArmies.Count == 1)
			{
				mapSegment.map.CheckEnd(this);
			}

			if (foundDead)
			{
				// found dead = true happens when a force dies. the conditions are necessary because one army means all the forces are dying, therefore shouldn't trigger
				// the this == mapSegment.finalMapPiece condition is necessary when an army is on an army back returning to an ally, and the ally is killed, so the fight is final anyways
				if ((aliveArmies.Count == 1 && foundDying == false) || this == mapSegment.finalMapPiece)
				{
					Army army = armies[0];
					army.Stop(this, this == mapSegment.finalMapPiece);

					if (state == State.EndingFight)
					{
						state = State.Normal;
					}
				}
				else if (aliveArmies.Count > 1)
				{
					armyFightDisplay.Create();
				}
			}
		}
	}
}
