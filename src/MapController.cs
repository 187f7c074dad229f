/*
 * Sets up and drives a battle scene. Start chooses which factions the player controls, loads the
 * map through MapLoader and completes it with InitAfterSegments. Touches pass to Map unless
 * paused, and a short tap near the top centre opens the pause menu instead. Once Map leaves its
 * playing states, Update waits for final pieces and map objects to settle, then shows the victory
 * or defeat menu and pauses.
 */
using UnityEngine;
using System;

public class MapController : InputController {

    public Map map;
    bool paused;
    Vector2 startTouchPoint;

    public MapController() {}

    void Start() {
        base.Init();
        MapParameters mapParameters = MapParameters.SharedInstance;
        DataManager dataManager = DataManager.SharedInstance;
        if (mapParameters.challenge != null && mapParameters.challenge is FactionChallenge) {
            FactionChallenge playerControlledChallenge = (FactionChallenge) mapParameters.challenge;
            // Every faction's flag is rewritten on each Start: only the challenge's faction is
            // player controlled.
            foreach (string key in dataManager.factions.Keys) {
                Faction faction = dataManager.factions[key];
                faction.playerControlled = (faction == playerControlledChallenge.faction);
            }
        } else {
            foreach (string key in dataManager.factions.Keys) {
                Faction faction = dataManager.factions[key];
                // Outside a FactionChallenge each faction returns to its default control.
                faction.playerControlled = faction.defaultPlayerControlled;
            }
        }
        MapLoader mapLoader = new MapLoader();
        mapLoader.Init(this.gameObject, mapParameters.mission, false, mapParameters.challenge);
        this.map = mapLoader.map;
        // InitAfterSegments indexes mapSegments, so it runs after the loader.
        this.map.InitAfterSegments();
        GameObject.Find("MenuPause").GetComponent<MenuPause>().Init(this);
    }

    public void Pause() {
        this.paused = true;
        // Countdown animations are frozen only while the countdown is running.
        if (this.map.state == Map.State.Countdown) {
            this.map.startCountdown.PauseAnimations();
        }
    }

    public void Unpause() {
        this.paused = false;
        if (this.map.state == Map.State.Countdown) {
            this.map.startCountdown.ResumeAnimations();
        }
    }

    protected override void TouchBegan(Vector2 touchPoint) {
        if (this.paused) {
            return;
        }
        // Kept so TouchEnded can tell a tap from a drag.
        this.startTouchPoint = touchPoint;
        this.map.TouchBegan(touchPoint);
    }

    protected override void TouchMoved(Vector2 touchPoint) {
        if (this.paused) {
            return;
        }
        this.map.TouchMoved(touchPoint);
    }

    protected override void TouchEnded(Vector2 touchPoint) {
        // Touch ends pass through during the help panel and the countdown too, so the pause tap
        // works before play starts.
        if (this.paused || (this.map.state != Map.State.HelpPanel && this.map.state != Map.State.Countdown && this.map.state != Map.State.Normal)) {
            return;
        }
        // A tap that moved less than 50 units and ends within 60 by 20 of (284, -20) opens the
        // pause menu, and Map never sees it. For example, ending at (300, -10) gives a delta of
        // (-16, -10), which is inside the area.
        if (Vector2.Distance(touchPoint, startTouchPoint) < 50f) {
            Vector2 delta = new Vector2(284, -20) - touchPoint;
            if (Mathf.Abs(delta.x) < 60f && Mathf.Abs(delta.y) < 20f) {
                GameObject.Find("MenuPause").GetComponent<MenuPause>().FadeIn();
                Pause();
                return;
            }
        }
        this.map.TouchEnded(touchPoint);
    }

    protected override void Update() {
        base.Update();
        if (this.paused) {
            return;
        }
        // victory when the mission end animations have ended
        if (this.map.state != Map.State.Normal && this.map.state != Map.State.HelpPanel && this.map.state != Map.State.Countdown && this.map.state != Map.State.Scrolling) {

            bool ended = true;
            MapSegment endingMapSegment = null;
            foreach (MapSegment mapSegment in this.map.mapSegments) {
                if (mapSegment.finalMapPiece != null) {
                    endingMapSegment = mapSegment;
                    // A final piece holds the ending until it is back in Normal. In challenges a
                    // piece still Fighting is accepted.
                    if (mapSegment.finalMapPiece.state != MapPiece.State.Normal && (this.map.challenge == null || mapSegment.finalMapPiece.state != MapPiece.State.Fighting)) {
                        ended = false;
                        break;
                    }
                }     
            }
            if (this.map.challenge == null) {
                if (endingMapSegment != null) {
                    int indexOfEndingMapSegment = this.map.mapSegments.IndexOf(endingMapSegment);
                    int currentIndexOfMapSegment = this.map.mapSegments.IndexOf(this.map.currentMapSegment);
                    if (indexOfEndingMapSegment != currentIndexOfMapSegment) {
                        // Scroll moves one segment per call and restores the end state afterwards,
                        // so a final segment two steps away is reached in two successive scrolls.
                        this.map.Scroll(indexOfEndingMapSegment < currentIndexOfMapSegment);
                    }
                }
                if (ended) {
                    foreach (MapSegment mapSegment in this.map.mapSegments) {
                        foreach (MapObject mapObject in mapSegment.mapObjects) {
                            // Objects still in Normal get MapEnded and hold the ending for at
                            // least this frame. Other objects hold it while canEndMap is false.
                            if (mapObject.state == MapObject.State.Normal) {
                                mapObject.MapEnded();
                                ended = false;
                            } else if (!mapObject.canEndMap) {
                                ended = false;
                                break;
                            }
                        }
                        if (!ended) {
                            break;
                        }
                    }                    
                }
            }
            if (ended) {
                if (this.map.state == Map.State.Victory) {
                    MissionData missionData;
                    // A campaign victory records the mission and hands its MissionData to the
                    // menu. A challenge records the challenge and passes null.
                    if (this.map.challenge == null) {
                        missionData = PlayerData.SharedInstance.OnMissionCompleted(this.map);
                    } else {
                        missionData = null;
                        PlayerData.SharedInstance.OnChallengeCompleted(this.map);
                    }
                    GameObject menuHolder = (GameObject) Instantiate(Resources.Load("MenuVictory"), new Vector3(284, -200, 5), Quaternion.identity);
                    MenuVictory menu = menuHolder.GetComponent<MenuVictory>();
                    menu.Init(this, missionData);
                    menu.FadeIn();
                    // Pausing makes Update return early, so each end menu is created only once.
                    Pause();
                } else if (this.map.state == Map.State.Defeat) {
                    GameObject menuHolder = (GameObject) Instantiate(Resources.Load(this.map.challenge == null ? "MenuDefeat" : "MenuDefeatChallenge"), new Vector3(284, -160, 5), Quaternion.identity);
                    MenuDefeat menu = menuHolder.GetComponent<MenuDefeat>();
                    menu.Init(this);
                    menu.FadeIn();
                    Pause();
                }
            }
        }
    }
}
