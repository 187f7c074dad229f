/*
 * Drives one knight sprite, where an Animator integer named "State" selects the standing, walking,
 * fighting, attacking and dying clips. Callbacks passed to Attack and Die are stored and fired
 * later by OnAfterAttackEvent and OnDeathEvent. Init must run first to set faction, position,
 * facing and sound volume. Braggatheon knights also get a custom death sequence that Die hands
 * control to, and OnRemove blocks later deaths and clears that sequence's detached objects.
 */
using System;
using UnityEngine;

public class Knight : AnimatedBehaviour
{
	public enum AnimationState
	{
		Standing = 0,
		Walking = 1,
		FightRight = 2,
		FightLeft = 3,
		Attacking = 4,
		Dying = 5,
		Talking = 6,
		SpinningWheel = 7,
		Dead = 8
	}
	
	public delegate void OnAttack();
	public delegate void OnDeath();
	
	const float scale = 1;
	
	protected AudioSource audioSource;
	KnightAnimation deathAnimation;
	
	/// <summary>
	/// Time of the last throttled flip. SetFlipHorizontal ignores non-forced flips within 0.2
	/// seconds of it.
	/// </summary>
	public DateTime lastFlipDate;
	public string factionId;
	
	/// <summary>
	/// Set by OnRemove; once true, Die does nothing.
	/// </summary>
	bool removed;
	OnAttack onBeforeAttack;
	OnAttack onAfterAttack;
	OnDeath onDeath;
	bool isLastFight;
	
	public Knight()
	{
		
	}
	
	public void Init(string factionId, Vector2 position, bool flipHorizontal)
	{
		base.Init();
		
		this.factionId = factionId;
		
		transform.position = position;
		
		audioSource = GetComponent<AudioSource>();
		audioSource.volume = PlayerData.SharedInstance.effectsVolume;
		
		// Only the y scale is reset here; SetFlipHorizontal below sets the sign of the x scale.
		transform.localScale = new Vector3(transform.localScale.x, scale, transform.localScale.z);
		
		AdjustPosition(flipHorizontal);
		SetFlipHorizontal(flipHorizontal, true);
		
		lastFlipDate = DateTime.Now;
		
		// Only this faction has a custom death sequence; every other faction falls back to the
		// Dying state in Die.
		switch (factionId)
		{
			case "Braggatheon":
				deathAnimation = new BraggatheonDeathAnimation();
				deathAnimation.Init(this);
				break;
		}
	}
	
	public AnimationState GetAnimationState() {
		return (AnimationState) GetComponent<Animator>().GetInteger("State");
	}
	
	public void SetAnimationState(AnimationState animationState) {
		GetComponent<Animator>().SetInteger("State", (int) animationState);
	}

	public void OnRemove()
	{
		removed = true;
		
		if (deathAnimation != null)
		{
			deathAnimation.OnRemove();
		}
	}
	
	public void AdjustPosition(bool flipHorizontal)
	{
		// Shifts the knight 3 down and, when flipped, 1 to the right, relative to where it already
		// is. Init calls it once after placing the knight.
		transform.position = new Vector2(transform.position.x + (flipHorizontal ? scale*1 : 0), transform.position.y-3*scale);
	}
	
	public void StartWalking()
	{
		SetAnimationState(AnimationState.Walking);
	}
	
	public void Stop(bool flipHorizontal, bool resetScale)
	{
		StopAllAnimations();
		SetAnimationState(AnimationState.Standing);
		if (resetScale)
		{
			SetFlipHorizontal(flipHorizontal, true);
			transform.localScale = new Vector3(transform.localScale.x, scale, transform.localScale.z);
		}
	}
	
	public void FightLeft()
	{
		StopAllAnimations();
		SetAnimationState(AnimationState.Standing);
		SetAnimationState(AnimationState.FightLeft);
	}
	
	public void FightRight()
	{
		StopAllAnimations();
		SetAnimationState(AnimationState.Standing);
		SetAnimationState(AnimationState.FightRight);
	}
	
	public void OnBeforeAttackEvent()
	{
		if (onBeforeAttack != null)
		{
			onBeforeAttack();
		}
	}
	
	public void OnAfterAttackEvent()
	{
		if (onAfterAttack != null)
		{
			onAfterAttack();
		}
	}
	
	public void Attack(bool isLastFight, OnAttack onAttack)
	{
		// Clearing the before-attack callback keeps one stored by an earlier call from firing for
		// this attack.
		onBeforeAttack = null;
		onAfterAttack = onAttack;
		StopAllAnimations();
		SetAnimationState(AnimationState.Standing);
		// The sound starts at once, even when the last fight delays the attack animation by 2.2
		// seconds.
		audioSource.Play();
		
		if (isLastFight)
		{
			Run(new SequenceAnimation(transform,
										new DelayAnimation(2.2f),
										new BlockAnimation(
											delegate() { SetAnimationState(AnimationState.Attacking);}
											)
			));
		}
		else
		{
			SetAnimationState(AnimationState.Attacking);
		}
	}
	
	public void OnDeathEvent()
	{
		if (onDeath != null)
		{
			if (isLastFight)
			{
				// On the last fight the death callback is held back half a second.
				Run(new SequenceAnimation(
						new DelayAnimation(0.5f),
						new BlockAnimation(
							delegate() { onDeath(); }
						)
				));
				            
			}
			else
			{
				onDeath();
			}
		}
	}
	
	public void Die(bool isLastFight, OnDeath onDeath)
	{
		if (removed)
		{
			return;
		}
		
		// Both values are stored for OnDeathEvent, which uses them to decide when to invoke the
		// callback.
		this.isLastFight = isLastFight;
		this.onDeath = onDeath;
		
		StopAllAnimations();
		SetAnimationState(AnimationState.Standing);
		Run(new FadeToAnimation(transform.FindChild("Shadow"), 0.5f, 0));
		if (deathAnimation != null)
		{
			// The custom sequence takes over here, so the Dying state is not set by this method.
			deathAnimation.Run(isLastFight);
			return;
		}
		SetAnimationState(AnimationState.Dying);
	}
	
	public void SetFlipHorizontal(bool flip, bool flipAlways)
	{
		TimeSpan span = DateTime.Now - lastFlipDate;
		// A forced flip skips the 0.2 second throttle and leaves lastFlipDate unchanged, so it
		// does not delay the next normal flip.
		if (!flipAlways && span.TotalSeconds < 0.2f)
		{
			return;
		}
		
		// The x scale becomes exactly 1 or -1, discarding any other magnitude.
		transform.localScale = new Vector3((flip ? - 1 : 1),
							 				transform.localScale.y,
							 				transform.localScale.z);
		
		if (!flipAlways)
		{
			lastFlipDate = DateTime.Now;
		}
	}
	
}
