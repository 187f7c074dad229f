/*
 * Drives the world map scene: setup, the intro camera sequence and touch input. Update runs a
 * timed state machine that goes Waiting, BirdFlock1, RegionZoom, BirdFlock2, NewPath, then either
 * ScrollingToNewNode or Normal. Each step waits on timeElapsed, which resets at every change of
 * state. Except for the difficulty button, touches are ignored until Normal. A drag pans the
 * camera, a fast release starts a fling that slows each frame, and a short tap selects the nearest
 * node or opens it.
 */
using UnityEngine;
using System;

public class WorldMapController : InputController {

	private WorldMap worldMap;

	private WorldMapBirdFlock birdFlock;
    private WorldMapBirdFlock.Start flockStartDirection;

    private WorldMapDifficultyButton difficultyButton;

	private BottomRightButton backButton;

	/// <summary>
	/// The field's default value is Waiting, which is where the full intro starts.
	/// </summary>
	private State state;

	private Vector2 startTouchPoint;
	private Vector2 previousTouchPoint;
	private Vector2 scrollSpeed = new Vector2(0, 0);

	private System.DateTime touchStartDate;
	private float timeElapsed;
	
	private enum State { Waiting, BirdFlock1, RegionZoom, BirdFlock2, NewPath, ScrollingToNewNode, Normal };
	
	void Start() {
		base.Init();

		worldMap = GetComponent<WorldMap>();
		worldMap.Init();

		GameObject birdFlockGo = GameObject.Find("BirdFlock");
		birdFlock = birdFlockGo.GetComponent<WorldMapBirdFlock>();
        birdFlock.Init();

        GameObject difficultyButtonGo = GameObject.Find("DifficultyButton");
        difficultyButton = difficultyButtonGo.GetComponent<WorldMapDifficultyButton>();

		GameObject backButtonGo = GameObject.Find("BackButton");
		backButton = backButtonGo.GetComponent<BottomRightButton>();
		backButton.Init(delegate (Button button) {
			SceneTransition.sharedInstance.FadeIn(delegate {
				Application.LoadLevel("Main");
			});
		});

		// Skips the flocks and the region zoom. Setting timeElapsed to 5000 passes the 1.16-second
		// wait at once, so the first Update moves straight to the close view.
		if (!WorldMapParameters.SharedInstance.zoomIn) {
			state = State.BirdFlock2;
			timeElapsed = 5000;
		}

		MusicManager.SharedInstance.Play();
    }
    
    protected override void TouchBegan(Vector2 touchPoint) {

        if (state != State.Normal) {
            return;
        }

		// The start point is used to tell a tap from a drag; the previous point tracks drag steps.
		startTouchPoint = touchPoint;
		previousTouchPoint = startTouchPoint;

        touchStartDate = System.DateTime.Now;
	}
	
	protected override void TouchMoved(Vector2 touchPoint) {
		if (state != State.Normal || worldMap.ShowingScroll()) {
			return;
		}
		
		// Previous minus current makes the map follow the finger. Dragging 10 units right moves
		// the camera 10 units left.
		Vector2 movement = previousTouchPoint - touchPoint;

		Camera.main.transform.position = worldMap.ClampPositionToMap(new Vector2(Camera.main.transform.position.x + movement.x, Camera.main.transform.position.y + movement.y));
		
		previousTouchPoint = touchPoint;
	}
	
	protected override void TouchEnded(Vector2 touchPoint) {
        // This is checked before the state test, so difficulty changes work even during the intro.
        if (difficultyButton.OnTouch(touchPoint)) {
            worldMap.OnDifficultyChange();
            return;
        }

		if (state != State.Normal) {
			return;
		}

        // Movement over 30 units counts as a drag.
        if (Vector2.Distance(startTouchPoint, touchPoint) > 30) {
			if (!worldMap.ShowingScroll()) {
				TimeSpan difference = (DateTime.Now - touchStartDate);
				float touchDuration = (float) difference.TotalSeconds;

				// The last drag step, scaled by 0.08 and divided by the touch's total seconds,
				// gives a speed per frame. For example, a 20-unit step over a 0.5-second touch
				// gives 3.2.
				scrollSpeed = ((previousTouchPoint - touchPoint) * 0.08f) / touchDuration;
			}
		} else {

			// With the scroll shown, taps where x > 300 and y > -260 are left to the scroll.
			if (worldMap.ShowingScroll() && touchPoint.x > 300f && touchPoint.y > -260f) {
				return;
			}

            // Converts view coordinates to world coordinates, taking the view's top-left corner as
            // the origin. With the camera at (1000, -500), a touch at (284, -160) maps to (1000,
            // -500).
            touchPoint = new Vector2(Camera.main.transform.position.x - 284 + touchPoint.x, Camera.main.transform.position.y + 160 + touchPoint.y);

			WorldMapNode closestNode = null;
            float closestDistance = float.MaxValue;
			// Linear search for the nearest node; only nodes within 50 units count below.
			foreach (WorldMapNode worldMapNode in worldMap.nodes) {
                float distance = Vector2.Distance(touchPoint, worldMapNode.transform.position);
				if (distance < closestDistance) {
                    closestDistance = distance;
					closestNode = worldMapNode;
				}
			}

			if (closestDistance < 50) {

				// Tapping the selected node again closes a mission or plays a cutscene. A cutscene
				// therefore needs two taps to start.
				if (closestNode == worldMap.selectedNode) {
					if (closestNode is WorldMapNodeMission) {
						worldMap.DeselectNode();
					} else {
						WorldMapNodeCutscene cutsceneNode = ((WorldMapNodeCutscene) closestNode);
						SceneTransition.sharedInstance.FadeIn(delegate {
							Application.LoadLevel("Cutscene" + cutsceneNode.cutscene.cutsceneId);
						});
					}
				}

				else {
                    
                    if (worldMap.helpHand != null) {
                        worldMap.helpHand.Hide();
                    }
                    
                    // The newest node and any previous selection are deselected before the new
                    // node is selected.
                    worldMap.latestNode.Deselect();
					if (worldMap.selectedNode != null) {
						worldMap.selectedNode.Deselect();
					}

					if (closestNode is WorldMapNodeMission) {
						worldMap.scroll.ChangeMission((WorldMapNodeMission) closestNode);
						worldMap.scroll.FadeIn();
					} else {
						worldMap.scroll.FadeOut();
					}

					worldMap.selectedNode = closestNode;
					worldMap.selectedNode.Select();
				}
			} else if (worldMap.ShowingScroll()) {
				if (touchPoint.x < -120f || touchPoint.y < -150f) {
					worldMap.DeselectNode();
				}
			}
		}

    }

    protected override void Update() {
        base.Update();

        timeElapsed += Time.deltaTime;

        switch (state) {

			case State.Waiting:
				if (timeElapsed < 1) {
					break;
				}

				// Range with integer bounds excludes the maximum, so any of the four corners can
				// be picked.
				flockStartDirection = ((WorldMapBirdFlock.Start)UnityEngine.Random.Range(0,4));
                birdFlock.Fly(flockStartDirection);

				state = State.BirdFlock1;
				timeElapsed = 0;
				break;

            case State.BirdFlock1:
                if (timeElapsed < 1.15f) {
                    break;
                }

                // Wide view of the newest node's zone.
                Camera.main.orthographicSize = 320;
				Camera.main.transform.position = worldMap.latestNode.node.zone.position;
                
                state = State.RegionZoom;
                timeElapsed = 0;
                break;

            case State.RegionZoom:
                if (timeElapsed < 1) {
                    break;
                }
                
                // The second flock goes from the top when the first came from the bottom, and from
                // the bottom otherwise.
                WorldMapBirdFlock.Start flockStart = (WorldMapBirdFlock.Start)UnityEngine.Random.Range(0,2);
                // Values 0 and 1 are the two top starts, and adding 2 turns them into BottomRight
                // or BottomLeft.
                if ((int)flockStartDirection < 2) {
                    flockStart += 2;
                }

                birdFlock.Fly(flockStart);

                state = State.BirdFlock2;
                timeElapsed = 0;
                break;

            case State.BirdFlock2:
                if (timeElapsed < 1.16f) {
                    break;
                }

                // A size of 160 matches the 160-unit vertical margin used by ClampPositionToMap.
                Camera.main.orthographicSize = 160;
				Camera.main.transform.position = worldMap.ClampPositionToMap(worldMap.latestVisibleNode.transform.position);

                state = State.NewPath;
                timeElapsed = 0;
                break;

            case State.NewPath:
                if (timeElapsed < 1) {
                    break;
                }

				// The two nodes differ only when a hidden new mission exists; its path fades in
				// over one second before the camera scrolls to it.
				if (worldMap.latestNode != worldMap.latestVisibleNode) {

					if (worldMap.latestPathSprite != null) {
						Run(new FadeToAnimation(worldMap.latestPathSprite, 1, 1));
					}

					state = State.ScrollingToNewNode;
				} else {
					worldMap.latestNode.Blink();
					state = State.Normal;
				}

                timeElapsed = 0;
                break;

            case State.ScrollingToNewNode:
                if (timeElapsed < 0.5) {
                    break;
                }

				// The camera moves toward the new node at 250 units per second until it is within
				// 2.5 units of where the map's clamp lets it show the node.
				Vector2 difference = worldMap.ClampPositionToMap(worldMap.latestNode.transform.position) - (Vector2) Camera.main.transform.position;
				if (difference.magnitude < 2.5f) {
					// On arrival, the hidden node is revealed and the help hand blinks.
					worldMap.latestNode.Show();
                    worldMap.ShowHelpHand();
					state = State.Normal;
				} else {
					difference.Normalize();
					Camera.main.transform.position = worldMap.ClampPositionToMap(new Vector2(Camera.main.transform.position.x, Camera.main.transform.position.y) + (difference * 250 * Time.deltaTime));
				}
				break;

            case State.Normal:
				// A fling slows by a factor of 0.8 each frame and pauses while a mission is
				// selected. A speed of 3.2 falls below 0.01 and snaps to zero after 26 frames.
				if (scrollSpeed.x != 0 || scrollSpeed.y != 0) {

					if (worldMap.selectedNode == null || !(worldMap.selectedNode is WorldMapNodeMission)) {
                        Camera.main.transform.position = worldMap.ClampPositionToMap(new Vector2(Camera.main.transform.position.x + scrollSpeed.x, Camera.main.transform.position.y + scrollSpeed.y));
                        scrollSpeed *= 0.8f;
                        
                        if (scrollSpeed.magnitude < 0.01f) {
                            scrollSpeed = new Vector2(0, 0);
                        }
					}
                }
				break;
        }
	}

}
