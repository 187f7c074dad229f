/*
 * Shows an army's troop count as a label beside its knight. Init builds the label in the faction's
 * font. Add changes the value and shows gains in white, or losses in red with a subtraction font.
 * It also starts a pulse that Update plays out: the scale eases toward a size set by the change's
 * magnitude for 0.2 seconds, then back to 1, after which the faction font is restored.
 * CalculatePosition places the label for the map and AdjustToBattle for battle.
 */
using UnityEngine;

public class CounterDisplay : MonoBehaviour {
	private enum ScaleState {
		Normal = 0,
		Increasing,
		Decreasing
	}

	public UITextInstance text;
	
	Army army;
	public int value;
	int minValue;
	int maxValue;

	ScaleState scaleState;
	float targetScale;
	float scaleElapsedTime;
	
	public void Init(Army army, int value, int minValue, int maxValue) {
		this.army = army;
		this.value = value;
		this.minValue = minValue;
		this.maxValue = maxValue;
		
		UIText counterText = new UIText("Info15_"+army.faction.factionId, "Info15_"+army.faction.factionId+".png");
		text = counterText.addTextInstance(GetLabelString(value, minValue, maxValue), 0, 0);
		text.alignMode = UITextAlignMode.Center;
		text.autoRefreshPositionOnScaling = false;

		CalculatePosition();
	}
	
	public void OnRemove() {
		text.destroy();
	}

	public void CalculatePosition() {
		// The label sits 4 units toward the side the knight is mirrored to and 8 units below it.
		text.position = new Vector3(army.knight.transform.position.x + (army.knight.transform.localScale.x < 0 ? -4 : 4), army.knight.transform.position.y - 8, 1);
	}

	string GetLabelString(int value, int minValue, int maxValue) {
		// The value is clamped to the range and marked with "+" only when above the maximum. For
		// example, with max 999, 1200 shows "999+", while -3 with min 0 shows "0".
		int shownValue = value > maxValue ? maxValue : (value < minValue ? minValue : value);
		return value > maxValue ? (shownValue + "+") : (string.Empty + shownValue);
	}

	public void AdjustToBattle(bool onLeftSide, bool onBackground) {
		// For example, the left side on the background gives (20+25) * -1 = 45 units left; the
		// right side not on the background gives 20 * 0.8 = 16 units right.
		float x = army.knight.transform.position.x + (20 + (onBackground ? 25 : 0)) * (onLeftSide ? -1 : 0.8f);
		text.position = new Vector2(x, army.knight.transform.position.y - 8);
	}
	
	public void Add(int value) {
		if (value == 0) {
			return;
		}
		
		this.value += value;
		// The position is saved and reapplied around the text change so the label stays put.
		Vector3 position = text.position;
		text.text = GetLabelString(this.value, minValue, maxValue);
		text.position = position;

		if (value < 0) {
			ReplaceFont("Info15_Subtraction");
		}
		// The colour is set after any font replacement so it lands on the current text instance.
		text.color = (value > 0 ? new Color(1, 1, 1) : new Color(1, 0, 0));

		// The pulse size grows with the change: a magnitude of 3 gives 1.2, 7 gives 1.4, and 12 or
		// more gives 1.6.
		targetScale = (Mathf.Abs(value) < 5 ? 1.2f : (Mathf.Abs(value) < 10 ? 1.4f : 1.6f));
		scaleState = ScaleState.Increasing;
		scaleElapsedTime = 0;
	}

	void ReplaceFont(string fontName) {
		Vector3 position = this.text.position;
		string text = this.text.text;

		this.text.clear();

		UIText counterText = new UIText(fontName, fontName+".png");
		this.text = counterText.addTextInstance(text, position.x, position.y);
		this.text.alignMode = UITextAlignMode.Center;
		this.text.autoRefreshPositionOnScaling = false;
		this.text.parent = transform;
		this.text.position = position;
	}

	void Update() {
		if (scaleState == ScaleState.Normal) {
			return;
		}

		scaleElapsedTime += Time.deltaTime;
		switch (scaleState) {
			case ScaleState.Increasing:
			case ScaleState.Decreasing: {
			// Lerp runs from the current scale with t = elapsed/0.2, and Unity clamps t at 1, so
			// the target is reached by 0.2 seconds.
			text.scale = new Vector3(Mathf.Lerp(text.scale.x, targetScale, scaleElapsedTime/0.2f), Mathf.Lerp(text.scale.y, targetScale, scaleElapsedTime/0.2f), 1);

			if (scaleElapsedTime > 0.2f) {
				if (scaleState == ScaleState.Increasing) {
					scaleState = ScaleState.Decreasing;
					targetScale = 1;
					scaleElapsedTime = 0;
				}
				else {
					scaleState = ScaleState.Normal;
					// The faction font is restored after every pulse, including gains where it was
					// never replaced.
					ReplaceFont("Info15_"+army.faction.factionId);
				}
			}
			break;
			}
		}
	}
}
