/*
 * Builds the world map's node objects from the ordered list in DataManager.SharedInstance.mapNodes
 * and stops at the first mission that has no player data. That mission is created fully
 * transparent as the newest node, and the path leading to it is hidden. While building, it records
 * the last visible node, the newest node and that hidden path sprite, which WorldMapController
 * reads during its intro sequence. It also places the help hand by the newest node and wires the
 * scroll's three buttons: leaderboard, play and close. Each scroll button does nothing unless a
 * mission node is selected.
 */
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

public class WorldMap : AnimatedBehaviour {

	/// <summary>
	/// Map size in world units.
	/// </summary>
	public const int WIDTH = 2272;
	public const int HEIGHT = 1280;

	public List <WorldMapNode> nodes;
	public WorldMapNode selectedNode;
	public WorldMapNode latestVisibleNode;
	public WorldMapNode latestNode;
	public Transform latestPathSprite;

	public HelpHand helpHand;

	public WorldMapScroll scroll;

	private AudioSource audioSource;

	public override void Init() {
		base.Init();

        audioSource = GetComponent<AudioSource>();
        audioSource.volume = PlayerData.SharedInstance.effectsVolume;
        
		List <MapNode> mapNodes = DataManager.SharedInstance.mapNodes;

		nodes = new List <WorldMapNode>();
		WorldMapNode previousNode = null;

		// Nodes are created in list order, so each node's path sprite leads toward the next entry.
		for (int i = 0; i < mapNodes.Count; i++) {

			MapNode mapNode = mapNodes[i];

			if (mapNode is MapNodeMission) {
				MapNodeMission mission = (MapNodeMission) mapNode;

				MissionData missionData = PlayerData.SharedInstance.GetMissionData(mission);

				GameObject worldMapNodeGo = (GameObject) Instantiate(Resources.Load("NodeMission"), new Vector3(0, 0, 5), Quaternion.identity);
				WorldMapNodeMission worldMapNode = worldMapNodeGo.GetComponent <WorldMapNodeMission>();
				worldMapNode.Init(mission, missionData);

				nodes.Add(worldMapNode);

				// A mission with no recorded data is not yet reached; it ends the loop, so no
				// later node is created.
				if (missionData == null) {
                    worldMapNode.SetOpacity(0);

					if (previousNode != null && previousNode.pathSprite != null) {
						// The path from the previous visible node to this hidden one is made
						// transparent and kept so the controller can fade it in.
						previousNode.pathSprite.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
						latestPathSprite = previousNode.pathSprite;
					}

					// The break skips the reveal below, so this node's own path sprite is left as
					// it is.
					latestNode = worldMapNode;
					break;
				} else {
                    latestVisibleNode = worldMapNode;
                }

			} else {
				MapNodeCutscene cutscene = (MapNodeCutscene) mapNode;

				GameObject worldMapNodeGo = (GameObject) Instantiate(Resources.Load("NodeCutscene"), new Vector3(0, 0, 5), Quaternion.identity);
				WorldMapNodeCutscene worldMapNode = worldMapNodeGo.GetComponent <WorldMapNodeCutscene>();
				worldMapNode.Init(cutscene);

				nodes.Add(worldMapNode);

				latestVisibleNode = worldMapNode;
			}

            // Each visible node's outgoing path is made opaque, and that node becomes the previous
            // node for the next entry.
            if (latestVisibleNode.pathSprite != null) {
                latestVisibleNode.pathSprite.GetComponent<SpriteRenderer>().color = Color.white;
            }

			previousNode = latestVisibleNode;
        }

        // When no hidden mission was found, the newest node is the last one created, which is also
        // latestVisibleNode.
        if (latestNode == null) {
            latestNode = nodes[nodes.Count-1];
        }

        // A fully transparent newest node is not blinked here; the controller reveals it after
        // scrolling to it.
        if (latestNode.GetComponent<SpriteRenderer>().color.a != 0) {
            latestNode.Blink();
        }

        GameObject helpHandGo = (GameObject) Instantiate(Resources.Load("HelpHand"), Vector3.zero, Quaternion.identity);
        helpHand = helpHandGo.GetComponent<HelpHand>();
        helpHand.Init();
        // The hand sits 8 units right of and 36 units below the newest node's position.
        helpHand.transform.position = new Vector2(latestNode.node.position.x + 8, latestNode.node.position.y-36);

		GameObject scrollGo = GameObject.Find("Scroll");
		scroll = scrollGo.GetComponent<WorldMapScroll>();
		// The three delegates handle the leaderboard, play and close buttons, in that order.
		scroll.Init(delegate(Button button) {
			if (!ShowingScroll()) {
				return;
			}

			MapNodeMission mission = ((WorldMapNodeMission)selectedNode).mission;
			Difficulty difficulty = PlayerData.SharedInstance.GetDifficulty();

			// The key joins the mission's mapId with the difficulty's name; for example, mapId "A"
			// on RedWedding gives "ARedWedding".
			string leaderboardId = mission.mapId + difficulty;

			((PlayGamesPlatform) Social.Active).ShowLeaderboardUI(AndroidData.SharedInstance.leaderboardIds[leaderboardId]);
		}, delegate(Button button) {
			if (!ShowingScroll()) {
				return;
			}

			// The mission is taken now, as a tap during the fade may deselect the node.
			MapNodeMission mission = ((WorldMapNodeMission)selectedNode).mission;
			SceneTransition.sharedInstance.FadeIn(delegate {
				
				MusicManager.SharedInstance.Stop();
				audioSource.Play();

                Run(new SequenceAnimation(new DelayAnimation(0.5f), new BlockAnimation(delegate {
                    MapParameters.SharedInstance.challenge = null;
                    MapParameters.SharedInstance.mission = mission;
                    Application.LoadLevel("Map");
                })));
            });
		}, delegate(Button button) {
			if (!ShowingScroll()) {
				return;
			}

			DeselectNode();
		});
	}

    /// <summary>
    /// Keeps a camera centre 284 units from the left and right edges and 160 from the top and
    /// bottom, with y running negative downward. For example, (0, 0) becomes (284, -160), and
    /// (3000, -2000) becomes (1988, -1120).
    /// </summary>
    public Vector2 ClampPositionToMap(Vector2 position) {
        return new Vector2(Mathf.Clamp(position.x, 284, WIDTH-284), Mathf.Clamp(position.y, -HEIGHT + 160, -160));
    }

    /// <summary>
    /// selectedNode must not be null here.
    /// </summary>
    public void DeselectNode() {
		selectedNode.Deselect();
		scroll.FadeOut();
		selectedNode = null;
    }

	/// <summary>
	/// A selected cutscene node does not count, because cutscenes have no scroll.
	/// </summary>
	public bool ShowingScroll() {
		return selectedNode != null && (selectedNode is WorldMapNodeMission);
	}

    public void ShowHelpHand() {
        helpHand.Blink();
    }

	/// <summary>
	/// Refills and re-shows the scroll and refreshes every mission node with its data for the new
	/// difficulty.
	/// </summary>
	public void OnDifficultyChange () {
		if (ShowingScroll()) {
			scroll.ChangeMission((WorldMapNodeMission) selectedNode);
			scroll.FadeIn();
		}

		// Each mission node gets its data looked up again from PlayerData after the change.
		foreach (WorldMapNode worldMapNode in nodes) {
			if (worldMapNode is WorldMapNodeMission) {
				WorldMapNodeMission missionNode = (WorldMapNodeMission) worldMapNode;

				MissionData missionData = PlayerData.SharedInstance.GetMissionData(missionNode.mission);
				missionNode.OnDifficultyChange(missionData);
			}
		}
	}	
}
