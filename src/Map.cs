/*
 * Runs one battle map. Init builds the background and then, unless it is the main screen, the
 * rally-point markers, top bar, warrya button, countdown, music and help panel. InitAfterSegments
 * finishes setup once mapSegments has been filled. TouchBegan, TouchMoved and TouchEnded share
 * selectedMapPiece, firstTouchedMapPiece, hoveredMapPiece and isFirstTouch, so that a drag or two
 * taps become an army move, or a warrya attack when that button is selected. Update ticks the
 * segments and population growth, CheckEnd decides victory or defeat per segment and for the whole
 * map, and the state field gates input and updates throughout.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Map : AnimatedBehaviour {

    /// <summary>
    /// Countdown is the enum's zero value, so a new Map starts there unless Init sets HelpPanel.
    /// Update does nothing in Countdown or HelpPanel, only Normal accepts map touches, and Run
    /// switches to Normal. Scroll sets Scrolling for the length of the camera move, and CheckEnd
    /// sets Victory or Defeat.
    /// </summary>
    public enum State {
        Countdown,
        HelpPanel,
        Normal,
        Scrolling,
        Victory,
        Defeat,
    }

    /// <summary>
    /// Seconds between population ticks. Update subtracts this value instead of resetting the
    /// timer, so leftover time carries over: 10.03 s becomes 0.03 s.
    /// </summary>
    public const int ARMY_SPAWN_INTERVAL = 10;
    public AudioClip battleStartAudioClip;
    public AudioClip mapDefeatAudioClip;
    public AudioClip[] mapVictoryAudioClips;
    public MapNodeMission mission;
    public TopBar topBar;
    WarryaButton warryaButton;
    WarryaStorker warryaStorker;
    GameObject upButton;
    GameObject downButton;
    public List<MapSegment> mapSegments;
    public MapSegment currentMapSegment;
    MapPiece hoveredMapPiece;
    /// <summary>
    /// Paths drawn by the latest ShowPath call. HideHoveredObjects hides them.
    /// </summary>
    List<Path> hoveredPaths;
    MapPiece selectedMapPiece;
    /// <summary>
    /// A valid player piece pressed while another piece was already selected. It becomes the new
    /// source only if the drag then leaves it.
    /// </summary>
    MapPiece firstTouchedMapPiece;
    MapPiece lastHoveredMapPiece;
    /// <summary>
    /// True when the current press made the selection. False when a press lands while a selection
    /// is already held, which allows tap-source then tap-target as well as dragging.
    /// </summary>
    bool isFirstTouch;
    GameObject rallyPointOrigin;
    GameObject rallyPointTarget;
    Help help;
    public float timeSincePopulationGrowth;
    /// <summary>
    /// Throttle for TouchMoved. It accumulates Time.deltaTime on each call.
    /// </summary>
    float timeSinceLastPathCheck;
    public MapStats mapStats;
    public MapStartCountdown startCountdown;
    /// <summary>
    /// Camera position at Init. GetScrollPosition compares the current camera position with it, so
    /// screen touches can be turned into map coordinates.
    /// </summary>
    Vector3 originalCameraPosition;
    AudioSource audioSource;
    public Challenge challenge;
    public State state;

    public Map() {}

    /// <summary>
    /// When a challenge is given, a clone is stored and pointed back at this map, so the caller's
    /// challenge object is not tied to this map.
    /// </summary>
    public void Init(MapNodeMission mission, bool mainScreen, Challenge challenge) {
        base.Init();
        this.mission = mission;
        if (challenge != null) {
            this.challenge = challenge.Clone();
            this.challenge.map = this;
        }
        this.mapSegments = new List<MapSegment>();
        // background
        Vector3 position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0f);
        // The background is centred on the camera with z dropped. Its resource name is the
        // mission's mapId followed by "Background".
        GameObject background = (GameObject) Instantiate(Resources.Load(this.mission.mapId + "Background"), position.xy(), Quaternion.identity);
        background.transform.parent = this.gameObject.transform;
        // The main screen gets only the background. Rally points, top bar, countdown, mapStats and
        // the other fields set below stay unset there.
        if (mainScreen) {
            return;
        }
        this.originalCameraPosition = Camera.main.transform.position;
        // rally points
        this.rallyPointOrigin = (GameObject) Instantiate(Resources.Load("RallyPointOrigin"), Vector3.zero, Quaternion.identity);
        this.rallyPointTarget = (GameObject) Instantiate(Resources.Load("RallyPointTarget"), Vector3.zero, Quaternion.identity);
        // top bar
        GameObject topBarHolder = (GameObject) Instantiate(Resources.Load("TopBar"), new Vector3(284, 25, 0), Quaternion.identity); 
        this.topBar = topBarHolder.GetComponent<TopBar>();
        this.topBar.Init(this);
        // warryas
        Faction faction = DataManager.SharedInstance.factions["Grave"];
        // The warrya button and its storker exist only when the "Grave" faction is player
        // controlled and the mission sits past index 12 in DataManager's mission list. Otherwise
        // warryaButton stays null, and every touch method checks it before use.
        if (faction.playerControlled && DataManager.SharedInstance.missions.IndexOf(this.mission) > 12) {
            GameObject buttonHolder = (GameObject) Instantiate(Resources.Load("WarryaStorkerButton"), new Vector3(171, 58, 0), Quaternion.identity);
            this.warryaButton = buttonHolder.GetComponent<WarryaButton>();
            this.warryaButton.Init();
            GameObject warryaStorkerHolder = (GameObject) Instantiate(Resources.Load("WarryaStorker"), Vector3.zero, Quaternion.identity);
            this.warryaStorker = warryaStorkerHolder.GetComponent<WarryaStorker>();
            this.warryaStorker.Init();
        }
        this.timeSinceLastPathCheck = 0f;
        // countdown
        this.startCountdown = GameObject.Find("StartCountdown").GetComponent<MapStartCountdown>();
        this.startCountdown.Init(this);
        // music
        if (this.mission.backgroundMusicFileName != null) {
            // This local shadows the audioSource field. Music plays from the "BackgroundMusic"
            // child, while the field holds this object's own source, which is used for one-shot
            // effects.
            AudioSource audioSource = this.transform.FindChild("BackgroundMusic").GetComponent<AudioSource>();
            audioSource.volume = PlayerData.SharedInstance.effectsVolume;
            // Resources.Load takes names without extensions, so the file name is cut at its first
            // dot: "theme.ogg" loads "theme".
            audioSource.clip = (AudioClip) Resources.Load(this.mission.backgroundMusicFileName.Substring(0, this.mission.backgroundMusicFileName.IndexOf(".")));
            audioSource.Play();
        }
        this.audioSource = GetComponent<AudioSource>();
        this.audioSource.volume = PlayerData.SharedInstance.effectsVolume;
        // help screen
        Transform helpPanel = background.transform.FindChild("HelpPanel");
        // The help panel is shown only outside challenges. The HelpPanel state keeps Update idle
        // until the play button fades out both the panel and the button.
        if (helpPanel != null && challenge == null) {
            this.state = State.HelpPanel;
            GameObject buttonHolder = (GameObject) Instantiate(Resources.Load("BigPlayButton"), new Vector3(444, -288, 5), Quaternion.identity);
            Button playButton = buttonHolder.GetComponent<Button>();
            playButton.Init(delegate(Button button) {
                this.audioSource.PlayOneShot(this.battleStartAudioClip);
                // The panel fade and the button fade run in parallel for 0.5 s. Deactivation and
                // the countdown start wait for the button's fade to finish, because they sit after
                // it in the sequence.
                this.Run(new FadeToAnimation(helpPanel, 0.5f, 0f));
                this.Run(new SequenceAnimation(
                    new FadeToAnimation(playButton.transform, 0.5f, 0f),
                    new BlockAnimation(delegate() {
                        helpPanel.gameObject.SetActive(false);
                        playButton.gameObject.SetActive(false);
                        // countdown start
                        startCountdown.Run();
                    })
                ));
            });
        } else {
            // In a challenge the panel is destroyed outright and the countdown starts at once.
            if (helpPanel != null) {
                GameObject.Destroy(helpPanel.gameObject);
            }
            // countdown start
            this.startCountdown.Run();
        }
        this.mapStats = new MapStats();
        this.isFirstTouch = true;
    }

    public void InitAfterSegments() {
        // Picks the middle segment, rounding down. With 3 segments, 1.5 - 0.5 = 1. With 4
        // segments, 2 - 0.5 = 1.5, which casts to 1. With 1 segment, 0.5 - 0.5 = 0.
        this.currentMapSegment = mapSegments[(int) (mapSegments.Count / 2f - 0.5f)];
        // Scroll buttons exist only with more than one segment. After a 0.5 s delay each slides
        // down by 64.
        if (mapSegments.Count > 1) {
            this.upButton = (GameObject) Instantiate(Resources.Load("UpButton"), new Vector3(403, 50, 0), Quaternion.identity);
            this.Run(new SequenceAnimation(new DelayAnimation(0.5f), new TranslateByAnimation(this.upButton.transform, 0.5f, new Vector2(0, -64))));
            this.downButton = (GameObject) Instantiate(Resources.Load("DownButton"), new Vector3(465, 50, 0), Quaternion.identity);
            this.Run(new SequenceAnimation(new DelayAnimation(0.5f), new TranslateByAnimation(this.downButton.transform, 0.5f, new Vector2(0, -64))));
        }
        // TouchBegan forwards touches to help under the same mapId check, so help exists only for
        // this map.
        if (this.mission.mapId == "Tutorial1") {
            GameObject helpHolder = (GameObject) Instantiate(Resources.Load("Help"), Vector3.zero, Quaternion.identity);
            this.help = helpHolder.GetComponent<Help>();
            this.help.Init(this);
        }
    }

    /// <summary>
    /// Starts every segment and the UI. It moves the scroll buttons to the "TopUI" layer, then sets
    /// Normal, which enables touches and population growth.
    /// </summary>
    public void Run() {
        foreach (MapSegment mapSegment in this.mapSegments) {
            mapSegment.Run();
        }
        this.topBar.Run();
        if (this.warryaButton != null) {
            this.warryaButton.Run();
        }
        if (this.upButton != null) {
            this.upButton.layer = LayerMask.NameToLayer("TopUI");
        }
        if (this.downButton != null) {
            this.downButton.layer = LayerMask.NameToLayer("TopUI");
        }
        this.state = State.Normal;
    }

    Vector2 GetScrollPosition() {
        // Offset of the camera from its starting point, with z dropped. After one Scroll(false)
        // the camera is 320 lower, so the offset is (0, 320), and a touch at y = 100 maps to y =
        // -220.
        return this.originalCameraPosition - Camera.main.transform.position;
    }

    public void HideLayerColor(string layerName) {
        this.Run(new FadeToAnimation(GameObject.Find("InitialColorLayer").transform, 0.2f, 0f));
    }

    /// <summary>
    /// Searches the pieces of every segment, not only the current one. It returns the piece whose
    /// rally point is nearest the point and strictly within 80 units, or null if there is none.
    /// </summary>
    MapPiece GetClosestMapPiece(Vector2 point) {
        MapPiece closestMapPiece = null;
        float minDistance = float.MaxValue;
        foreach (MapSegment mapSegment in this.mapSegments) {
            foreach (MapPiece mapPiece in mapSegment.mapPieces) {
                float distance = Vector2.Distance(mapPiece.rallyPoint.rallyPointPosition, point);
                if (distance < 80f && distance < minDistance) {
                    closestMapPiece = mapPiece;
                    minDistance = distance;
                }
            }
        }
        return closestMapPiece;
    }

    bool CheckMapPiece(MapPiece mapPiece) {
        // A piece is a valid source only if it is not fighting or dying, holds at least one army,
        // and its first army is in Normal state and player controlled. Only armies[0] is
        // inspected.
        if (mapPiece == null || mapPiece.state == MapPiece.State.Fighting || mapPiece.state == MapPiece.State.Dying || mapPiece.armies.Count == 0) {
            return false;
        }
        Army army = mapPiece.armies[0];
        if (army.state != Army.State.Normal || !army.faction.playerControlled) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// When the selection is no longer valid, it is cleared and the path markers are hidden fast.
    /// </summary>
    bool CheckSelectedMapPiece() {
        bool check = this.CheckMapPiece(this.selectedMapPiece);
        if (!check) {
            this.selectedMapPiece = null;
            this.HideHoveredObjects(true);
        }
        return check;
    }

    void HideHoveredObjects(bool fast) {
        if (this.hoveredPaths != null) {
            foreach (Path path in this.hoveredPaths) {
                    path.Hide();
            }
        }
        // Running animations on the target marker are stopped first, so a pending fade-in cannot
        // override the fade-out. A fast hide fades over 0.05 s. Otherwise the marker stays for 1 s
        // before fading.
        this.StopAnimations(this.rallyPointTarget.transform);
        if (fast) {
            this.Run(new FadeToAnimation(this.rallyPointTarget.transform, 0.05f, 0f));
        } else {
            this.Run(new SequenceAnimation(this.rallyPointTarget.transform,
                new DelayAnimation(1f),
                new FadeToAnimation(this.rallyPointTarget.transform, 0.05f, 0f)
            ));
        }
    }

    public void HideRallyPointOrigin(MapPiece sourceMapPiece) {
        // Null hides the origin marker unconditionally, as CancelFirstTouch does. Otherwise it is
        // hidden only if the given piece is the current selection.
        if (sourceMapPiece == null || this.selectedMapPiece == sourceMapPiece) {
            this.Run(new FadeToAnimation(this.rallyPointOrigin.transform, 0.05f, 0f));
        }
    }

    /// <summary>
    /// Needs selectedMapPiece to be set. Paths are walked in order, and once one ends at a piece
    /// that is not player controlled or not Normal, that path is still shown but every later path
    /// is removed. Then all paths are coloured red if any ended that way, or blue otherwise. For
    /// example, with paths A (ends at own Normal piece), B (ends at enemy) and C: A and B are shown
    /// and C is removed, and A and B turn red. hide chooses ShowAndHide, used on release, over
    /// Show, used while dragging.
    /// </summary>
    void ShowPath(MapPiece targetMapPiece, bool hide) {
        PathFinder pathFinder = new PathFinder();
        pathFinder.Init(this.selectedMapPiece.faction);
        this.hoveredPaths = pathFinder.FindPathFrom(this.selectedMapPiece, targetMapPiece);
        bool invalid = false;
        for (int i = 0; i < this.hoveredPaths.Count; i++) {
            Path path = this.hoveredPaths[i];
            if (invalid) {
                while (i < this.hoveredPaths.Count) {
                    this.hoveredPaths.RemoveAt(i);
                }
                break;
            }
            if (!path.endMapPiece.faction.playerControlled || path.endMapPiece.state != MapPiece.State.Normal) {
                invalid = true;
            }
            this.StopAnimations(this.rallyPointTarget.transform);
            if (hide) {
                path.ShowAndHide();
            } else {
                path.Show();
            }
        }
        foreach (Path path in this.hoveredPaths) {
            path.SetColor(invalid ? new Color(255f/255f,0f,0f) : new Color(20f/255f,20f/255f,200f/255f));
        }
        // The target marker sits 4 units left of the rally point when the point is left of the
        // camera centre, 3 units right otherwise, and 5 units below.
        Vector2 rallyPointPosition = new Vector2(
            targetMapPiece.rallyPoint.rallyPointPosition.x + ((targetMapPiece.rallyPoint.rallyPointPosition.x < Camera.main.transform.position.x) ? (-4f) : (3f)), 
            targetMapPiece.rallyPoint.rallyPointPosition.y - 5
        );
        this.rallyPointTarget.transform.position = rallyPointPosition;
        this.rallyPointTarget.GetComponent<SpriteRenderer>().color = invalid ? new Color(1f, 0f, 0f, 0.6f) : new Color(20f/255f, 20f/255f, 0.8f, 0.6f);
    }
    
    void ShowRallyPointOrigin(MapPiece originMapPiece) {
        // Same placement as the target marker, but offset 3 units to the left. The marker fades to
        // 0.6 alpha.
        this.rallyPointOrigin.transform.position = new Vector2(
            originMapPiece.rallyPoint.rallyPointPosition.x + ((originMapPiece.rallyPoint.rallyPointPosition.x < Camera.main.transform.position.x) ? (-3f) : (3f)),
            originMapPiece.rallyPoint.rallyPointPosition.y - 5
        );
        this.Run(new FadeToAnimation(this.rallyPointOrigin.transform, 0.05f, 0.6f));
    }
    
    /// <summary>
    /// Tested against raw screen coordinates, before the scroll offset is applied. It checks x
    /// within 40 of the button and y above -32, and only while the button is Available.
    /// </summary>
    bool TouchInWarryaButton(Vector2 touchPoint) {
        if (this.warryaButton == null || this.warryaButton.state != WarryaButton.State.Available) {
            return false;
        }
        return Mathf.Abs(this.warryaButton.transform.position.xy().x - touchPoint.x) < 40f && touchPoint.y > -32f;
    }
    
    bool TouchInUpButton(Vector2 touchPoint) {
        // Refuses while scrolling, so a new scroll cannot start mid-move. The single-segment check
        // comes first because upButton and downButton are never created in that case.
        if (this.state == State.Scrolling || this.mapSegments.Count == 1) {
            return false;
        }
        return Mathf.Abs(this.upButton.transform.position.xy().x - touchPoint.x) < 25f && touchPoint.y > -32f;
    }
    
    bool TouchInDownButton(Vector2 touchPoint) {
        if (this.state == State.Scrolling || this.mapSegments.Count == 1) {
            return false;
        }
        return Mathf.Abs(this.downButton.transform.position.xy().x - touchPoint.x) < 25f && touchPoint.y > -32f;
    }

    /// <summary>
    /// Clears the selection so the next press starts a new first touch.
    /// </summary>
    void CancelFirstTouch() {
        this.HideRallyPointOrigin(null);
        this.selectedMapPiece = null;
        this.firstTouchedMapPiece = null;
        this.isFirstTouch = true;
    }

    public void TouchBegan(Vector2 touchPoint) {
        // Help receives the touch even before the Normal check, so it sees taps during the help
        // panel and the countdown.
        if (this.mission.mapId == "Tutorial1") {
            this.help.TouchBegan();
        }
        if (this.state != State.Normal) {
            return;
        }
        if (TouchInWarryaButton(touchPoint)) {
            this.warryaButton.Selected = !this.warryaButton.Selected;
            return;
        } else if (TouchInUpButton(touchPoint)) {
            Scroll(true);
            return;
        } else if (TouchInDownButton(touchPoint)) {
            Scroll(false);
            return;
        }
        
        // Button hits are tested in screen space. Map pieces are tested in map space after
        // removing the scroll offset.
        touchPoint = touchPoint - this.GetScrollPosition();
        MapPiece closestMapPiece = this.GetClosestMapPiece(touchPoint);
        if (this.selectedMapPiece == null) {
            if (!CheckMapPiece(closestMapPiece)) {
                return;
            }
            this.ShowRallyPointOrigin(closestMapPiece);
            this.selectedMapPiece = closestMapPiece;
            this.isFirstTouch = true;
        } else {
            this.isFirstTouch = false;
            if (CheckMapPiece(closestMapPiece)) {
                this.firstTouchedMapPiece = closestMapPiece;
            }
        }
    }

    public void TouchMoved(Vector2 touchPoint) {
        if (this.state != State.Normal) {
            return;
        }
        // At 60 fps Time.deltaTime is about 0.0167, so path updates run on roughly every second
        // call.
        this.timeSinceLastPathCheck += Time.deltaTime;
        if (this.timeSinceLastPathCheck < 0.02f) {
            return;
        }
        this.timeSinceLastPathCheck = 0f;
        
        touchPoint = touchPoint - this.GetScrollPosition();
        MapPiece closestMapPiece = this.GetClosestMapPiece(touchPoint);
        if (closestMapPiece == null) {
            return;
        }

        // While the warrya button is selected, a drag only moves the warrya target marker, once
        // for each newly hovered piece, and skips the army path logic.
        if (this.warryaButton != null && this.warryaButton.Selected && this.lastHoveredMapPiece != closestMapPiece) {
            Vector2 rallyPointPosition = closestMapPiece.rallyPoint.rallyPointPosition;
            this.warryaButton.rallyPointTarget.position = new Vector2(
                rallyPointPosition.x + ((rallyPointPosition.x < Camera.main.transform.position.x) ? (-4f) : (3f)), 
                rallyPointPosition.y - 5
            );
            this.Run(new FadeToAnimation(this.warryaButton.rallyPointTarget, 0.05f, 0.6f));
            this.lastHoveredMapPiece = closestMapPiece;
            return;
        }

        // A second press on another own piece, followed by a drag off it, makes that piece the
        // source and moves the origin marker to it.
        if (!this.isFirstTouch && this.firstTouchedMapPiece != null && this.firstTouchedMapPiece != closestMapPiece) {
            this.selectedMapPiece = this.firstTouchedMapPiece;
            this.firstTouchedMapPiece = null;
            this.isFirstTouch = false;
            this.ShowRallyPointOrigin(this.selectedMapPiece);
        }
        // Hovering the already-hovered piece after a second press changes nothing. Coming back
        // over the selected piece hides the path.
        if ((!this.isFirstTouch && closestMapPiece == this.hoveredMapPiece) || closestMapPiece == this.selectedMapPiece) {
            if (closestMapPiece == this.selectedMapPiece) {
                this.HideHoveredObjects(true);
            }
            return;
        }
        // Checked again on every move, because the selected army may have started fighting since
        // it was picked.
        if (!this.CheckSelectedMapPiece()) {
            return;
        }
        this.HideHoveredObjects(true);
        
        this.hoveredMapPiece = closestMapPiece;
        this.ShowPath(closestMapPiece, false);

        this.Run(new FadeToAnimation(this.rallyPointTarget.transform, 0.05f, 0.6f));
    }

    public void TouchEnded(Vector2 touchPoint) {
        if (this.state != State.Normal) {
            return;
        }
        // The tap that selects the strike button ends on the button and keeps it selected.
        if (TouchInWarryaButton(touchPoint)) {
            return;
        }
        this.firstTouchedMapPiece = null;
        this.lastHoveredMapPiece = null;
        // A warrya attack needs no army source, so the selection check is skipped when the button
        // is selected.
        if (this.warryaButton == null || !this.warryaButton.Selected) {
            // if it's a warrya attack, no need to check
            if (!CheckSelectedMapPiece()) {
                return;
            }
        }
        // The slow hide keeps the target marker visible for 1 s after release.
        HideHoveredObjects(false);
        
        touchPoint = touchPoint - this.GetScrollPosition();
        MapPiece closestMapPiece = this.GetClosestMapPiece(touchPoint);
        // Releasing away from every piece cancels a selected warrya attack.
        if (closestMapPiece == null) {
            if (this.warryaButton != null && this.warryaButton.Selected) {
                this.warryaButton.Selected = false;
            }
            return;
        }
        if (this.warryaButton != null && this.warryaButton.Selected) {   
            this.warryaButton.HideHoveredObjects();
            // The cooldown starts only when AttackMapPiece reports success, but the button is
            // deselected either way.
            if (this.warryaStorker.AttackMapPiece(closestMapPiece)) {
                this.warryaButton.StartCooldown();
            }
            this.warryaButton.Selected = false;
            return;        
        }
        
        // Releasing on another piece redraws the path with ShowAndHide and orders the move.
        if (closestMapPiece != this.selectedMapPiece) {
            ShowPath(closestMapPiece, true);
            this.selectedMapPiece.MoveArmy(closestMapPiece);
        }
        // Releasing on the selected piece during its first touch keeps the selection, so a second
        // tap can pick the target. Any other release flashes the marker if a move happened, then
        // clears the selection.
        if (closestMapPiece != this.selectedMapPiece || !this.isFirstTouch) {
            if (closestMapPiece != this.selectedMapPiece) {
                this.Run(new SequenceAnimation(this.rallyPointTarget, 
                    new FadeToAnimation(this.rallyPointTarget.transform, 0.05f, 0.6f),
                    new DelayAnimation(0.2f),
                    new FadeToAnimation(this.rallyPointTarget.transform, 1f, 0f)
                ));
            }
            this.CancelFirstTouch();
        }
    }

    public void Scroll(bool up) {
        int index = this.mapSegments.IndexOf(this.currentMapSegment);
        // Index 0 is the top segment, so up lowers the index and moves the camera up. With 3
        // segments at index 1, Scroll(true) goes to index 0: the up button fades to 0 and the down
        // button to 1.
        if ((up && index == 0) || (!up && index == this.mapSegments.Count - 1)) {
            return;
        }
        index += up ? (-1) : (+1);
        this.currentMapSegment = mapSegments[index];
        this.Run(new FadeToAnimation(this.upButton.transform, 0.5f, index == 0 ? 0f : 1f));
        this.Run(new FadeToAnimation(this.downButton.transform, 0.5f, index == this.mapSegments.Count - 1 ? 0f : 1f));
        // The state is saved and then restored when the 0.7 s camera move ends. This also holds
        // when Scroll is called after the map has ended.
        State previousState = this.state;
        this.state = State.Scrolling;
        
        this.Run(new SequenceAnimation(Camera.main.transform,
            new TranslateByAnimation(Camera.main.transform, 0.7f, new Vector3(0f, up ? 320 : (-320), Camera.main.transform.position.z)),
            new BlockAnimation(delegate() {
                this.state = previousState;
            })
        ));
        
        // The UI camera moves by the same 320 units, so the UI keeps its place on screen.
        Transform uiTransform = GameObject.Find("UI").transform.FindChild("UICamera").transform;
        this.Run(new TranslateByAnimation(uiTransform, 0.7f, new Vector3(0f, up ? 320 : (-320), uiTransform.position.z)));   
        this.CancelFirstTouch();
    }

    public bool CheckEnd(MapPiece sourceMapPiece) {
        // Does nothing outside Normal, or if the source's segment is already won.
        if (this.state != State.Normal || sourceMapPiece.mapSegment.victory) {
            return false;
        }
        MapSegment mapSegment = sourceMapPiece.mapSegment;
        int numberPlayer = 0;
        int numberEnemy = 0;
        // Counts the other pieces of the source's segment. A piece in Normal, EndingFight or Dying
        // counts for its owner. A piece in any other state counts as enemy only when both it and
        // its first army are not player controlled.
        foreach (MapPiece mapPiece in mapSegment.mapPieces) {
            if (mapPiece != sourceMapPiece) {
                if (mapPiece.state == MapPiece.State.Normal || mapPiece.state == MapPiece.State.EndingFight || mapPiece.state == MapPiece.State.Dying) {
                    if (mapPiece.faction.playerControlled) {
                        numberPlayer++;
                    } else {
                        numberEnemy++;
                    }
                } else {
                    if (!mapPiece.faction.playerControlled && mapPiece.armies.Count > 0) {
                        Army army = mapPiece.armies[0];
                        if (!army.faction.playerControlled) {
                            numberEnemy++;
                        }
                    }
                }
            }
        }
        // The source is excluded, so with 5 pieces the limit is 4. Four player-held others plus a
        // player source win the segment.
        int upperLimit = mapSegment.mapPieces.Count - 1;

        if (numberPlayer == upperLimit && (sourceMapPiece == null || sourceMapPiece.faction.playerControlled)) {
            // The segment is won only if no non-player army is still moving in it.
            if (mapSegment.movingArmies.Count == 0) {
                mapSegment.victory = true;
            } else {
                bool partial = false;
                foreach (Army army in mapSegment.movingArmies) {
                    if (!army.faction.playerControlled) {
                        partial = true;
                        break;
                    }
                }
                if (!partial) {
                    mapSegment.victory = true;
                }
            }
        } else if (numberEnemy == upperLimit) {
            if (sourceMapPiece == null || !sourceMapPiece.faction.playerControlled) {
                if (mapSegment.movingArmies.Count == 0) {
                    this.state = State.Defeat;
                } else {
                    bool partial = false;
                    foreach (Army army in mapSegment.movingArmies) {
                        if (army.faction.playerControlled) {
                            partial = true;
                            break;
                        }
                    }
                    if (!partial) {
                        this.state = State.Defeat;
                    }
                }
            }
        }

        // if every segment is won, the map ends
        bool isVictory = true;
        foreach (MapSegment segment in this.mapSegments) {
            if (!segment.victory) {
                isVictory = false;
                break;
            }
        }
        
        // Winning every segment is Victory, but under a DefeatChallenge the outcomes swap: all
        // segments won becomes Defeat, and Defeat becomes Victory.
        if (isVictory) {
            if (this.challenge != null && this.challenge is DefeatChallenge) {
                this.state = State.Defeat;
            } else {
                this.state = State.Victory;
            }
        } else if (this.state == State.Defeat && this.challenge != null && this.challenge is DefeatChallenge) {
            this.state = State.Victory;
        }

        // Any change away from Normal ends the map here, and true tells the caller the map ended.
        if (this.state != State.Normal) {
            this.OnMapEnd(sourceMapPiece);
            return true;
        }
        return false;
    }

    public void OnMapEnd(MapPiece sourceMapPiece) {
        // A defeat-in-time challenge ends the map with no source piece.
        if (sourceMapPiece != null) {
            // MapController.Update scrolls to this segment and waits for this piece to settle
            // before showing the end menu.
            sourceMapPiece.mapSegment.finalMapPiece = sourceMapPiece;
        }
        if (this.state == State.Victory) {
            // Random.Range with int arguments excludes the upper bound, so any victory clip can
            // play.
            this.audioSource.PlayOneShot(this.mapVictoryAudioClips[Random.Range(0, this.mapVictoryAudioClips.Length)]);
        } else {
            this.audioSource.PlayOneShot(this.mapDefeatAudioClip);
        }
    }

    protected override void Update() {
        base.Update();
        // Nothing advances until the countdown or help panel is done.
        if (this.state == State.HelpPanel || this.state == State.Countdown) {
            return;
        }
        if (this.challenge != null && this.challenge is DefeatChallenge) {
            ((DefeatChallenge) this.challenge).Update();
        }
        bool newPopulation = false;
        // Population time accrues only in Normal. In Scrolling, Victory or Defeat the segments
        // still update, but always with newPopulation false.
        if (this.state == State.Normal) {
            this.timeSincePopulationGrowth += Time.deltaTime;
            if (this.timeSincePopulationGrowth >= Map.ARMY_SPAWN_INTERVAL) {
                newPopulation = true;
                this.timeSincePopulationGrowth -= Map.ARMY_SPAWN_INTERVAL;
            }
        }
        foreach (MapSegment mapSegment in this.mapSegments) {
            mapSegment.Update(newPopulation);
        }
    }
}
