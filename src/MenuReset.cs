/*
 * Confirmation dialog for wiping player data. Yes resets PlayerData; Yes, No and Close each fade
 * the menu out and clear the settings screen's resetting flag, which lets its other buttons work
 * again.
 */
using UnityEngine;

public class MenuReset : Menu {
    public MenuReset() {
    }

	public void Init(SettingsController settingsController) {
        Init(true, true, true);
        
        transform.FindChild("YesButton").GetComponent<Button>().Init(delegate(Button button) {
        	PlayerData.SharedInstance.Reset();
        	FadeOut();
        	settingsController.resetting = false;
        });
        
        transform.FindChild("NoButton").GetComponent<Button>().Init(delegate(Button button) {
        	FadeOut();
        	settingsController.resetting = false;
        });
        
        transform.FindChild("CloseButton").GetComponent<Button>().Init(delegate(Button button) {
        	FadeOut();
        	settingsController.resetting = false;
        });
    }

    /// <summary>
    /// These buttons are one-press, so after a tap they stop checking touches; clearing pressed
    /// lets them respond again each time the dialog opens.
    /// </summary>
    public override void FadeIn() {
    	transform.FindChild("YesButton").GetComponent<Button>().pressed = false;
    	transform.FindChild("NoButton").GetComponent<Button>().pressed = false;
    	transform.FindChild("CloseButton").GetComponent<Button>().pressed = false;
    	
        base.FadeIn();
    }
}
