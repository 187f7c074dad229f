/*
 * Runs the expandable difficulty menu. Start places the button against the screen edge for the
 * current aspect ratio, builds the main label and three hidden option labels, and slides
 * everything 74 units into view. Tap switches between collapsed and expanded. WorldMapController
 * calls OnTouch, which accepts icon hits only while the menu is fully expanded; a hit stores the
 * new difficulty and collapses the menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldMapDifficultyButton : Button {

    private enum State { Normal, Expanding, Expanded};

    private WorldMapDifficultyButton.State state;
    
    private List <Transform> icons;
    private Transform buttonFinalSprite;
    private Transform buttonExpandedSprite;
    private Transform difficultySprite;

    private UITextInstance difficultyLabel;
    private List <UITextInstance> labels;
	
	void Start () {
        Init(false, delegate(Button button) {
            Tap();
        });

        // The visible width at Globals.HEIGHT for this screen's aspect ratio. The button moves by
        // half of its difference from Globals.WIDTH; a difference of 100 moves it 50 units.
        float width = Globals.HEIGHT * Screen.width / Screen.height;
		float difference = Globals.WIDTH - width;
		transform.position = new Vector3(transform.position.x + difference/2, transform.position.y, transform.position.z);
        
        buttonFinalSprite = transform.FindChild("ButtonFinal");
        buttonExpandedSprite = transform.FindChild("ButtonExpanded");

        Difficulty difficulty = PlayerData.SharedInstance.GetDifficulty();
		difficultySprite = transform.FindChild("Difficulty" + difficulty + "Final");
		difficultySprite.GetComponent<SpriteRenderer>().color = Color.white;

        UIText difficultyUIText = new UIText(GameObject.Find("TopUI").transform.FindChild("UIToolkit").GetComponent<UIToolkit>(), "Difficulty", "Difficulty.png");
        // UI text positions use the negated y of the world transform.
        difficultyLabel = difficultyUIText.addTextInstance(GetDescription(difficulty), transform.position.x + 15, -transform.position.y - 17, 1);
		difficultyLabel.alignMode = UITextAlignMode.Left;
		difficultyLabel.autoRefreshPositionOnScaling = false;
        
		icons = new List <Transform>();
		labels = new List <UITextInstance>();
		// Indices 0 to 2 are cast to Difficulty; their labels are stacked 28 units apart and start
		// fully transparent.
		for (int i = 0; i < 3; i++) {
            Transform icon = transform.FindChild("Difficulty" + (Difficulty) i);
			icons.Add(icon);

			UITextInstance uiText = difficultyUIText.addTextInstance(GetDescription((Difficulty) i), transform.position.x + 15, -transform.position.y - 119 - (i * 28), 1);
			uiText.alignMode = UITextAlignMode.Left;
			uiText.autoRefreshPositionOnScaling = false;
			uiText.color = new Color(1, 1, 1, 0);
			labels.Add(uiText);
		}

        Run(new SequenceAnimation(new DelayAnimation(0.4f), new UITranslateByAnimation(difficultyLabel, 0.7f, new Vector2(0, 74)), new BlockAnimation(delegate {
            Run(new FadeToAnimation(buttonFinalSprite, 1, 1));
        })));

        // bounds is created only after the slide, so taps test the button's final position.
        Run(new SequenceAnimation(new DelayAnimation(0.4f), new TranslateByAnimation(transform, 0.7f, new Vector2(0, 74)), new BlockAnimation(delegate {
            Run(new FadeToAnimation(buttonFinalSprite, 1, 1));
            bounds = CreateBounds();
        })));
	}

	private string GetDescription(Difficulty difficulty) {
        // RedWedding is shown as "Crimson Wedding"; every other value shows its enum name.
        return (difficulty == Difficulty.RedWedding) ? "Crimson Wedding" : difficulty.ToString();
	}

    private void Tap() {
        StopAllAnimations();

        foreach (Transform icon in icons) {
            // Targets come from the state at the moment of the call: an opacity of 1 when
            // expanding and 0 when collapsing.
            Run(new FadeToAnimation(icon, 0.2f, (state == State.Normal) ? 1 : 0));
        }

        foreach (UITextInstance label in labels) {
			Run(new UIFadeToAnimation(label, 0.2f, (state == State.Normal) ? 1 : 0));
		}

        Run(new SequenceAnimation(new FadeToAnimation(buttonExpandedSprite, 0.2f, (state == State.Normal) ? 1 : 0), new BlockAnimation(() => {
            // The state changes only when the 0.2-second fade ends, so OnTouch rejects icon taps
            // until the menu is fully expanded.
            state = (state == State.Normal) ? State.Expanded : State.Normal;
        })));
        
        // The main label does the opposite of the options, hiding while the menu is open.
        Run(new UIFadeToAnimation(difficultyLabel, 0.2f, (state == State.Normal) ? 0 : 1));
    }

    public bool OnTouch(Vector2 touchPoint) {

        if (state != State.Expanded) {
            return false;
        }

        int index = -1;
        float minDistance = float.MaxValue;
        for (int i = 0; i < 3; i++) {
            Transform icon = icons[i];
            float distance = Vector2.Distance(icon.position, touchPoint);
            // Only icons within 30 units count, and the closest one wins.
            if (distance < minDistance && distance < 30) {
                minDistance = distance;
                index = i;
            }
        }
        
        if (index == -1) {
            return false;
        }
        
        Difficulty selectedDifficulty = (Difficulty) index;

        difficultySprite.GetComponent<SpriteRenderer>().color = new Color(1,1,1,0);
        difficultySprite = transform.FindChild("Difficulty" + selectedDifficulty + "Final");
        difficultySprite.GetComponent<SpriteRenderer>().color = Color.white;

        // The state is Expanded here, so Tap collapses the menu.
        Tap();
        PlayerData.SharedInstance.OnDifficultyChange(selectedDifficulty);

        // The label's position is kept across the text change.
        Vector2 oldPosition = difficultyLabel.position;
        difficultyLabel.text = GetDescription(selectedDifficulty);
        difficultyLabel.position = oldPosition;

        // Returning true tells the controller to refresh the map and skip its own tap handling.
        return true;
    }
}
