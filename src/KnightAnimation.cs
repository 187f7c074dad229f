/*
 * Provides per-faction death sequences for knights. The base class stores the knight and has empty
 * hooks. The Braggatheon variant detaches the knight's Boar and HammerShield children, plays a
 * charge and fall through the knight's animation runner, then fades both out. OnRemove destroys
 * those detached objects, since they no longer go away with the knight.
 */
using UnityEngine;

public class BraggatheonDeathAnimation : KnightAnimation
{
	Transform boar;
	Transform hammerShield;
	
	public BraggatheonDeathAnimation()
	{
	}
	
	public override void OnRemove ()
	{
		if (boar != null)
		{
			GameObject.Destroy(boar.gameObject);
		}
		
		if (hammerShield != null)
		{
			GameObject.Destroy(hammerShield.gameObject);
		}
	}
	
	public override void Run(bool isLastFight)
	{
		Transform knightTransform = knight.transform;
		
		// Without a Boar child the whole sequence is skipped.
		boar = knightTransform.FindChild("Boar");
		if (boar == null)
		{
			return;
		}
		
		// Detaching keeps the boar's world position independent of the knight's own moves below.
		boar.parent = null;
		
		if (isLastFight)
		{
			// On the last fight the boar is drawn in the Interface sorting layer at order 10.
			boar.gameObject.layer = LayerMask.NameToLayer("OverallLayer");
			SpriteRenderer boarSpriteRenderer = boar.GetComponent<SpriteRenderer>();
			boarSpriteRenderer.renderer.sortingLayerName = "Interface";
			boarSpriteRenderer.renderer.sortingOrder = 10;
		}
		
		// Places the boar 50 units behind the direction the knight faces; a knight at x 200 with x
		// scale 1 puts it at x 150.
		boar.transform.position = new Vector2(knightTransform.position.x - knightTransform.localScale.x*50f,
											  knightTransform.position.y);
		
		// State 1 starts the boar's charge; the nested block later sets it back to 0 after the
		// strike back.
		boar.gameObject.GetComponent<Animator>().SetInteger("State", 1);
		
		// Braggatheon hammerer knight is attacking
		knight.Run(new TranslateByAnimation(knightTransform, 0.2f, new Vector2(12 * knightTransform.localScale.x, 0.0f)));
			
		// boar is wounded
		knight.Run(new SequenceAnimation(
			new SequenceAnimation(
				new DelayAnimation(0.5f),
				new FadeToAnimation(boar.transform, 0.2f, 1.0f),
				new TranslateByAnimation(boar.transform, 0.45f, new Vector2(knightTransform.localScale.x * 42,0)),
				new BlockAnimation(delegate()
				{
					// Runs after a 0.5 second wait, the 0.2 second boar fade-in and its 0.45
					// second rush of 42 units, which takes the example boar from x 150 to 192.
					hammerShield = knightTransform.FindChild("HammerShield");
					if (hammerShield == null)
					{
						return;
					}
					hammerShield.parent = null;
					
					SpriteRenderer hammerShieldSpriteRenderer = hammerShield.GetComponent<SpriteRenderer>();
					if (isLastFight)
					{
						hammerShield.gameObject.layer = LayerMask.NameToLayer("OverallLayer");
						hammerShieldSpriteRenderer.renderer.sortingLayerName = "Interface";
						hammerShieldSpriteRenderer.renderer.sortingOrder = 10;
					}
					
					hammerShieldSpriteRenderer.color = Color.white;
					hammerShield.gameObject.GetComponent<Animator>().SetInteger("State", 1);
					
					// knight is dying
					knight.SetAnimationState(Knight.AnimationState.Dying);
					// The knight is pushed 20 forward and 5 up along its own scale while the boar
					// advances another 20 at the same time.
					knight.Run(new TranslateByAnimation(knightTransform, 0.2f, new Vector2(knightTransform.localScale.x * 20, 5 * knightTransform.localScale.y)));

					// boar hits back
					knight.Run(new SequenceAnimation(
						new TranslateByAnimation(boar.transform, 0.2f, new Vector2(knightTransform.localScale.x * 20,0)),
						new BlockAnimation(delegate()
						{
							boar.gameObject.GetComponent<Animator>().SetInteger("State", 0);
						})
					));
	})),
			// hide boar and hammerShield
			new DelayAnimation(1.5f),
			new BlockAnimation(delegate()
			{
				// Runs 1.5 seconds after the block above, fading both detached objects out over
				// 0.1 seconds.
				knight.Run(new FadeToAnimation(boar.transform, 0.1f, 0f));
				knight.Run(new FadeToAnimation(hammerShield.transform, 0.1f, 0f));
			})
		));
		
	}
}

public class KnightAnimation
{
	protected Knight knight;
	
	public KnightAnimation()
	{
	}
	
	public virtual void Init(Knight knight)
	{
		this.knight = knight;
	}
	
	public virtual void OnRemove()
	{
	}
	
	public virtual void Run(bool isLastFight)
	{
	}
}
