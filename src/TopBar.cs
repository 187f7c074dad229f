/*
 * Slides the top bar down into place and shows two texts on it. One counts down from 10 using the
 * map's time since population growth, and the other shows the elapsed time as mm:ss. While
 * Appearing, the texts follow the bar's vertical movement. After Run switches to Normal, Update
 * advances timeElapsed and refreshes both texts only while the map is in its normal state. The
 * victory menu reads timeElapsed.
 */
using UnityEngine;

public class TopBar : AnimatedBehaviour
{
    private Map map;
    private UITextInstance populationText;
    private UITextInstance timeText;
    private int previousValue;
    public float timeElapsed;
    private Vector3 originalPosition;
    private State state;

    public void Init(Map map)
    {
        base.Init();

        this.map = map;
        Run(new SequenceAnimation(
            new GenericAnimation[] { 
                new DelayAnimation(0.5f), 
                new TranslateToAnimation(transform, 0.5f, new Vector2(transform.position.x, -14)) }
        ));

        // Starts at 10 to match the text created below, so an unchanged count does not rewrite it.
        previousValue = 10;
        UIText uiText = new UIText(GameObject.Find("TopUI").transform.FindChild("UIToolkit").GetComponent<UIToolkit>(), "Info24", "Info24.png");
        populationText = uiText.addTextInstance("" + 10, 228, 40);
        populationText.alignMode = UITextAlignMode.Center;
        timeText = uiText.addTextInstance("00:00", 282, 40);
        timeText.alignMode = UITextAlignMode.Left;

        originalPosition = transform.position;
    }

    public void Run()
    {
        state = State.Normal;
    }

    protected override void Update()
    {
        base.Update();

        switch (state)
        {
            case State.Appearing:
                // The texts belong to a separate UI toolkit, not to this transform, so their y is
                // offset by how far the bar has moved since Init.
                var delta = transform.position - originalPosition;
                populationText.position = new Vector2(populationText.position.x, 40 + delta.y);
                timeText.position = new Vector2(timeText.position.x, 40 + delta.y);
                break;

            case State.Normal:
                if (map.state != Map.State.Normal)
                    return;

                timeElapsed += Time.deltaTime;
                // For example, a timeSincePopulationGrowth of 3.7 gives 10 - 3 = 7.
                int currentValue = 10 - (int)map.timeSincePopulationGrowth;
                if (currentValue != previousValue)
                {
                    // The position is saved before and restored after setting text, so the text
                    // stays put.
                    Vector2 position = populationText.position;
                    populationText.text = "" + currentValue;
                    populationText.position = position;
                    previousValue = currentValue;
                }

                if (timeElapsed >= 3600)
                    timeText.text = "  1H+";
                else
                {
                    // For example, 125.4 s gives 02:05. From 3600 s on, the text shows 1H+ with
                    // leading spaces instead.
                    string minutes = Mathf.Floor(timeElapsed / 60).ToString("00");
                    string seconds = Mathf.Floor(timeElapsed % 60).ToString("00");
                    Vector2 position = timeText.position;
                    timeText.text = minutes + ":" + seconds;
                    timeText.position = position;
                }
                break;
        }
    }

    enum State
    {
        Appearing,
        Normal
    }
}
