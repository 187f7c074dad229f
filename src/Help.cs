/*
 * Runs an in-game tutorial that loops a pointing hand, a trail line and a caption. It first
 * demonstrates a drag from map piece 0 to piece 1 (reinforce), then from piece 1 to piece 7
 * (attack). Init must run before Update, which advances a timed state machine each frame.
 * TouchBegan hides everything. The help reappears only after six seconds without a touch, while
 * pieces 0 and 1 are player-owned and piece 7 is not.
 */
using UnityEngine;

public class Help : AnimatedBehaviour
{
	Map map;
	HelpHand helpHand;
	
	UITextInstance helpText1;
	UITextInstance helpText2;
	
	MapPiece mapPiece0;
	MapPiece mapPiece1;
	MapPiece mapPiece7;
	
	LineRenderer lineRenderer;
	
	/// <summary>
	/// Tutorial step: -1 is the initial wait, 0 shows the reinforce drag, 1 the attack drag, and 2
	/// is a one-frame hop back to 0.
	/// </summary>
	int state;
	/// <summary>
	/// Seconds spent in the current step. It keeps growing while the help is hidden, so a step
	/// whose 4.5 second wait already ran out advances on the first visible frame.
	/// </summary>
	float timeElapsed;
	float timeSinceLastTouch;
	
	bool display;
	
	public Help()
	{
	}
	
	public void Init(Map map)
	{
		this.map = map;
		base.Init();
		
		MapSegment mapSegment = map.mapSegments[0];
		
		mapPiece0 = mapSegment.GetMapPiece(0);
		mapPiece1 = mapSegment.GetMapPiece(1);
		mapPiece7 = mapSegment.GetMapPiece(7);
		
		lineRenderer = GetComponent<LineRenderer>();
		
		lineRenderer.renderer.sortingLayerName = "Background";
		lineRenderer.renderer.sortingOrder = 50;
		
		GameObject helpHandGameObject = (GameObject) GameObject.Instantiate(Resources.Load("HelpHand"), Vector3.zero, Quaternion.identity);
		helpHand = helpHandGameObject.GetComponent<HelpHand>();
		helpHand.Init();
		
		UIText helpText = new UIText("Main22", "Main22.png");
		this.helpText1 = helpText.addTextInstance("Drag troops to a friendly flag\nto reinforce it", 60, 40);
		this.helpText1.alignMode = UITextAlignMode.Center;
		this.helpText1.color = new Color(1f, 1f, 1f, 0);
		this.helpText2 = helpText.addTextInstance("Drag troops to an enemy flag\nto attack it", 60, 40);
		this.helpText2.alignMode = UITextAlignMode.Center;
		this.helpText2.color = new Color(1f, 1f, 1f, 0);
		
		display = true;
		// Captions start at zero alpha, and state -1 gives a two second grace period before the
		// first demonstration.
		state = -1;
	}
	
	/// <summary>
	/// Hand position for a rally point: 5 to the right when the point lies left of the camera
	/// centre, otherwise 11, and 26 down. For example, x 100 with the camera at x 120 gives (105, y
	/// - 26).
	/// </summary>
	Vector2 GetPositionOverRallyPoint(Vector2 rallyPointPosition)
	{
		return new Vector2(rallyPointPosition.x < Camera.main.transform.position.x ? rallyPointPosition.x+5 : rallyPointPosition.x+11, rallyPointPosition.y - 26);
	}
	
	public void TouchBegan()
	{
		helpHand.Hide();
		Run(new UIFadeToAnimation(helpText1, 0.2f, 0));
		Run(new UIFadeToAnimation(helpText2, 0.2f, 0));
		lineRenderer.enabled = false;
		display = false;
		timeSinceLastTouch = 0;
	}

	protected override void Update()
	{
		// Returning before base.Update also pauses the running fades and both timers while the map
		// is not in its normal state.
		if (map.state != Map.State.Normal)
		{
			return;
		}
		
		base.Update();
		timeElapsed += Time.deltaTime;
		timeSinceLastTouch += Time.deltaTime;
		
		if (!display)
		{
			if (timeSinceLastTouch >= 6 &&
				mapPiece0.faction.playerControlled &&
				mapPiece1.faction.playerControlled &&
				!mapPiece7.faction.playerControlled)
			{
				helpHand.Show();
				lineRenderer.enabled = true;
				display = true;
			}
			else
			{
				return;
			}
		}
		
		
		
		switch (state)
		{
			case -1:
				if (timeElapsed > 2)
				{
					state = 0;
					// Forcing the timer past 4.5 makes case 0 start its demonstration on the very
					// next frame instead of waiting.
					timeElapsed = 10000;
				}
				break;
			
			case 0:
				lineRenderer.SetPosition(1, helpHand.GetFingerPosition());
				if (timeElapsed > 4.5f)
				{
					// Restores the hand to opaque white if it was left fully transparent, before
					// placing it over the first flag.
					if (helpHand.handSprite.GetComponent<SpriteRenderer>().color.a == 0)
					{
						helpHand.handSprite.GetComponent<SpriteRenderer>().color = Color.white;
					}
					helpHand.handSprite.transform.position = GetPositionOverRallyPoint(mapPiece0.rallyPoint.rallyPointPosition);
					helpHand.MoveTo(GetPositionOverRallyPoint(mapPiece1.rallyPoint.rallyPointPosition), 1.5f);
					// The line starts 5 above the source rally point at z 5, and its other end
					// tracks the finger each frame.
					lineRenderer.SetPosition(0, new Vector3(mapPiece0.rallyPoint.rallyPointPosition.x, mapPiece0.rallyPoint.rallyPointPosition.y+5f, 5));
					lineRenderer.SetPosition(1, helpHand.GetFingerPosition());
					lineRenderer.enabled = true;
					helpText1.color = Color.white;
					helpText2.color = new Color(1f, 1f, 1f, 0);
					state = 1;
					timeElapsed = 0;
				}
				break;
			
			case 1:
				lineRenderer.SetPosition(1, helpHand.GetFingerPosition());
				if (timeElapsed > 4.5f)
				{
					helpHand.handSprite.transform.position = GetPositionOverRallyPoint(mapPiece1.rallyPoint.rallyPointPosition);
					helpHand.MoveTo(GetPositionOverRallyPoint(mapPiece7.rallyPoint.rallyPointPosition), 0.9f);
					lineRenderer.SetPosition(0, new Vector3(mapPiece1.rallyPoint.rallyPointPosition.x, mapPiece1.rallyPoint.rallyPointPosition.y+5f, 5));
					helpText1.color = new Color(1f, 1f, 1f, 0);
					helpText2.color = Color.white;
					state = 2;
					timeElapsed = 0;
				}
				break;
			
			case 2:
				lineRenderer.SetPosition(1, helpHand.GetFingerPosition());
				// Resetting here makes case 0 wait a full 4.5 seconds, so each loop pauses while
				// the attack drag finishes.
				state = 0;
				timeElapsed = 0;
				break;
		}
		
		
	}
}
