/*
 * Stages a MapPiece's fight on screen. Create orders the piece's armies: player armies first in
 * list order, then AI armies from strongest to weakest. It places the first four knights in slots
 * around the rally point and plays their approach-and-fight moves. OnArmyDying plays a kill, using
 * a close-up with a darkened overlay when the fight ends the map. orderedArmies persists between
 * calls, so the slots OnArmyDying uses come from the last Create.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MapPieceArmyDisplay
{
	private MapPiece mapPiece;
	private List<Army> orderedArmies;
	private AudioSource audioSource;

	public void Init (MapPiece mapPiece)
	{
		this.mapPiece = mapPiece;
		orderedArmies = new List<Army>();
	}

	/// <summary>
	/// Slot 0 is left of the rally point and slot 1 right, with slots 2 and 3 raised to the right
	/// and left. Any other index gives the zero vector.
	/// </summary>
	private Vector2 GetDefaultKnightPosition (int index)
	{
		switch (index)
		{
		case 0:
			return new Vector2(mapPiece.rallyPoint.rallyPointPosition.x - 14, mapPiece.rallyPoint.rallyPointPosition.y);
		case 1:
			return new Vector2(mapPiece.rallyPoint.rallyPointPosition.x + 12, mapPiece.rallyPoint.rallyPointPosition.y);
		case 2:
			return new Vector2(mapPiece.rallyPoint.rallyPointPosition.x + 20, mapPiece.rallyPoint.rallyPointPosition.y + 10);
		case 3:
			return new Vector2(mapPiece.rallyPoint.rallyPointPosition.x - 20, mapPiece.rallyPoint.rallyPointPosition.y + 10);
		}
		return Vector2.zero;
	}

	public void Create ()
	{
		// Each call rebuilds the order from scratch.
		orderedArmies.Clear();

		if (mapPiece.armies.Count == 0)
		{
			return;
		}

		List<Army> enemyArmies = new List<Army>();
		foreach (Army army in mapPiece.armies)
		{
			if (army.faction.playerControlled)
			{
				orderedArmies.Add(army);
			}
			else // order enemies from highest strength to least
			{
				// Insertion sort, descending by count, where ties keep arrival order. Enemies of
				// 5, 9 and 9' end up as 9, 9', 5.
				int index = 0;
				foreach (Army enemyArmy in enemyArmies)
				{
					if (enemyArmy.counter.value < army.counter.value)
					{
						break;
					}
					index++;
				}
				
				if (index == enemyArmies.Count)
				{
					enemyArmies.Add(army);
				}
				else
				{
					enemyArmies.Insert(index, army);
				}
			}
		}

		foreach (Army enemyArmy in enemyArmies)
		{
			orderedArmies.Add(enemyArmy);
		}

		for (int i = 0; i < orderedArmies.Count; i++)
		{
			Army army = orderedArmies[i];
			Knight knight = army.knight;

			Vector2 defaultKnightPosition = GetDefaultKnightPosition(i);
			// The knight starts at the rally point's x with its slot's y, and the moves below
			// carry it outward. Slot 0 nets -15, slot 1 +10, slot 2 +20 and slot 3 -21. Fifth and
			// later armies stay at the rally x with y 0 and are not animated.
			knight.transform.position = new Vector2(mapPiece.rallyPoint.rallyPointPosition.x, defaultKnightPosition.y);
			knight.StopAllAnimations();
			knight.SetAnimationState(Knight.AnimationState.Standing);

			switch (i)
			{
			case 0:
				// sprite rendering
				knight.GetComponent<SpriteRenderer>().sortingOrder = 6;

				// Only armies in the Normal state step forward and fight; others just stand.
				if (army.state == Army.State.Normal)
				{
					knight.Run(
						new SequenceAnimation (
							new TranslateByAnimation(knight.transform, 0.2f, new Vector2(-21, 0)),
							new DelayAnimation(0.5f),
							new TranslateByAnimation(knight.transform, 0.2f, new Vector2(6, 0)),
							new BlockAnimation(delegate
					                   {
							knight.FightLeft();
						})
						)
						);
				}
				break;
			case 1:
				// sprite rendering
				knight.GetComponent<SpriteRenderer>().sortingOrder = 5;

				if (army.state == Army.State.Normal)
				{
					knight.Run(
						new SequenceAnimation (
							new TranslateByAnimation(knight.transform, 0.2f, new Vector2(16, 0)),
							new DelayAnimation(0.5f),
							new TranslateByAnimation(knight.transform, 0.2f, new Vector2(-6, 0)),
							new BlockAnimation(delegate
					                   {
							knight.FightRight();
						})
						)
						);
				}
				break;
			case 2:
				// sprite rendering
				knight.GetComponent<SpriteRenderer>().sortingOrder = 4;

				if (army.state == Army.State.Normal)
				{
					knight.Run(
						new SequenceAnimation (
							new TranslateByAnimation(knight.transform, 0.2f, new Vector2(26, 0)),
							new DelayAnimation(0.5f),
							new TranslateByAnimation(knight.transform, 0.2f, new Vector2(-6, 0)),
							new BlockAnimation(delegate
					                   {
							knight.FightRight();
						})
						)
					);
				}
				break;
			case 3:
				// sprite rendering
				knight.GetComponent<SpriteRenderer>().sortingOrder = 4;

				if (army.state == Army.State.Normal)
				{
					knight.Run(
						new SequenceAnimation (
							knight.transform,
							new TranslateByAnimation(knight.transform, 0.2f, new Vector2(-27, 0)),
							new DelayAnimation(0.5f),
							new TranslateByAnimation(knight.transform, 0.2f, new Vector2(6, 0)),
							new BlockAnimation(delegate
					                   {
							knight.FightLeft();
						})
						)
					);
				}
				break;
			}

			// The left-side slots, 0 and 3, face flipped, and slots 2 and 3 get the back-row
			// counter layout.
			knight.SetFlipHorizontal(i == 0 || i == 3, true);
			army.counter.AdjustToBattle(i == 0 || i == 3, i >= 2);
		}

		// Safe to index because an empty piece returned early.
		orderedArmies[0].Play(orderedArmies[0].battleStartAudioClip);
	}

	public void OnArmyDying (Army dyingArmy, bool isLastFight, bool attackFirst)
	{
		// A lone army needs no fight staging.
		if (mapPiece.armies.Count < 2)
		{
			return;
		}

		Map map = mapPiece.mapSegment.map;

		Knight dyingKnight = dyingArmy.knight;
		int dyingIndex = orderedArmies.IndexOf(dyingArmy);

		// A one-on-one duel is played only when the dead army held a front slot and it was killed
		// by the fight tick. Both front knights snap back to their slots, and the other front
		// knight becomes the attacker.
		if (attackFirst && orderedArmies.IndexOf(dyingArmy) < 2)
		{
			for (int i = 0; i < 2; i++)
			{
				Army army = orderedArmies[i];
				army.knight.transform.position = GetDefaultKnightPosition(i);
			}

			Army attackingArmy = orderedArmies[dyingIndex == 0 ? 1 : 0];
			Knight attackingKnight = attackingArmy.knight;
			attackingKnight.StopAllAnimations();
			attackingKnight.SetAnimationState(Knight.AnimationState.Standing);

			dyingKnight.StopAllAnimations();
			dyingKnight.SetAnimationState(Knight.AnimationState.Standing);

			// For the finale both knights move onto the Interface sorting layer above the overlay,
			// which fades to a dark red. The knights are scaled and moved to either side of x 284,
			// and toTheRight keeps their left-right order.
			if (isLastFight)
			{
				dyingKnight.gameObject.layer = LayerMask.NameToLayer("OverallLayer");
				SpriteRenderer spriteRenderer = dyingKnight.GetComponent<SpriteRenderer>();
				spriteRenderer.sortingLayerName = "Interface";
				spriteRenderer.sortingOrder = 9;

				attackingKnight.gameObject.layer = LayerMask.NameToLayer("OverallLayer");
				spriteRenderer = attackingKnight.GetComponent<SpriteRenderer>();
				spriteRenderer.sortingLayerName = "Interface";
				spriteRenderer.sortingOrder = 10;

				if (mapPiece.mapSegment.map.mapSegments.Count > 1) // if only one segment, do not move. this is a workaround for when mission ends prematurely
				{
					dyingKnight.transform.position = new Vector2(dyingKnight.transform.position.x, -160);
					attackingKnight.transform.position = new Vector2(attackingKnight.transform.position.x, -160);
				}

				GameObject overallColorLayer = GameObject.Find("OverallColorLayer");
				overallColorLayer.GetComponent<SpriteRenderer>().color = new Color(0.2f, 0, 0, 0);
				map.Run(new FadeToAnimation(overallColorLayer.transform, 1f, 0.78f));
				map.Run(new FadeToAnimation(attackingKnight.transform.FindChild("Shadow"), 0.5f, 0f));
				map.Run(new FadeToAnimation(dyingKnight.transform.FindChild("Shadow"), 0.5f, 0f));

				map.Run(new ScaleAnimation(attackingKnight.transform, 1f, attackingKnight.transform.localScale.x * 4, 4f));
				map.Run(new ScaleAnimation(dyingKnight.transform, 1f, dyingKnight.transform.localScale.x * 4, 4f));

				bool toTheRight = attackingKnight.transform.position.x < dyingKnight.transform.position.x;
				map.Run(new TranslateToAnimation(attackingKnight.transform, 1f, new Vector2(284 + (toTheRight ? -44 : 44), -150)));
				map.Run(new TranslateToAnimation(dyingKnight.transform, 1f, new Vector2(284 + (toTheRight ? 44 : -44), -150)));
			}
			else
			{
				dyingKnight.GetComponent<SpriteRenderer>().sortingOrder = 5;
				attackingKnight.GetComponent<SpriteRenderer>().sortingOrder = 6;
			}

			// Death follows the attack. Marking the army Dead lets MapPiece.Update remove it, and
			// the finale then restores the attacker's scale and shadow.
			attackingKnight.Attack(isLastFight, delegate() {
				dyingKnight.Die(isLastFight, delegate {
					dyingArmy.state = Army.State.Dead;

					if (isLastFight)
					{
						map.Run(new FadeToAnimation(attackingKnight.transform.Find("Shadow"), 0.5f, 1f));
						map.Run(new ScaleAnimation(attackingKnight.transform, 1f, attackingKnight.transform.localScale.x / 4, 1f));
						map.Run(new ColorAnimation(GameObject.Find("OverallColorLayer").transform, 0.5f, new Color(0, 0, 0, 0.5f)));
					}
				});
			});
		}
		else
		{
			// An army outside the front pair dies in place and leaves the order.
			dyingKnight.Die(false, delegate {
				dyingArmy.state = Army.State.Dead;
				orderedArmies.Remove(dyingArmy);
			});
		}
	}
}
