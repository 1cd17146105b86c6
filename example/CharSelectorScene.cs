// The CharSelectorScene as the host builds it: the camera, the picker with its button handlers and
// its two button sounds, its buttons, texts, achievement progress bar and busy panel.
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the character picker scene in code. Each button's click goes to a CharacterPicker or
/// ButtonHandlersSelector method, and every press and release goes to both of them.
/// </summary>
public static class CharSelectorScene
{
    public static void Build()
    {
        // The camera sits 6 back and 1 up, and is tagged MainCamera so Camera.main finds it.
        GameObject cam = Make.Object("Main Camera", null, new Vector3(0, 1, -6));
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();

        GameObject go = Make.Object("CharacterPicker", null);
        // One AudioSource per clip, added in this order: buttonDown first, then buttonUp.
        foreach (string clip in new[] { "buttonDown", "buttonUp" })
            go.AddComponent<AudioSource>().clip = (AudioClip)Resources.Load(clip);
        var picker = go.AddComponent<CharacterPicker>();
        var handlers = go.AddComponent<ButtonHandlersSelector>();
        picker.wheelsTitles = new[] { "Classic climbers", "Legends" };

        Transform canvas = Make.UI("Canvas", null).transform;
        picker.coinText = Make.Text("CoinText", canvas, "");
        picker.wheelTitle = Make.Text("WheelTitle", canvas, "");
        picker.progressBar = Make.UI("AchievementProgress", canvas);
        picker.progressBar.GetComponent<RectTransform>().sizeDelta = new Vector2(200, 20);
        // The Bar child is the same 200 by 20 size as its holder.
        Make.UI("Bar", picker.progressBar.transform).GetComponent<RectTransform>().sizeDelta = new Vector2(200, 20);
        Make.Text("ProgressText", picker.progressBar.transform, "");
        picker.achText = Make.Text("AchievementText", picker.progressBar.transform, "");

        picker.buttonChoose = Button("ButtonChoose", canvas, "Choose", picker.OnChooseChar, picker, handlers).gameObject;
        picker.buttonBack = Button("ButtonBack", canvas, "Back", handlers.OnBack, picker, handlers).gameObject;
        picker.buttonUnlockChar = Button("ButtonUnlockChar", canvas, "400", picker.BuyForGems, picker, handlers).gameObject;
        // This adds a second listener, so one click on this button runs both picker.BuyForGems and
        // handlers.OnBuy.
        picker.buttonUnlockChar.GetComponent<Button>().onClick.AddListener(handlers.OnBuy);
        picker.buttonRVChar = Button("ButtonRVChar", canvas, "0/3", picker.OnRewardedToUnlockChar, picker, handlers).gameObject;
        // The roulette has no label; it shows an animated icon and a price text of 200 instead.
        Button roulette = Button("ButtonRoulette", canvas, null, picker.UnlockRandomChar, picker, handlers);
        Make.Image("RouletteIcon", roulette.transform).gameObject.AddComponent<Animator>();
        Make.Text("Price", roulette.transform, "200");
        roulette.onClick.AddListener(handlers.OnRoulette);
        picker.buttonRoulette = roulette.gameObject;
        picker.buttonRewardedAd = Button("ButtonRewardedAd", canvas, "+", picker.OnRewardedAd, picker, handlers).gameObject;
        // The picker keeps no reference to the buy button.
        Button("ButtonBuyChar", canvas, "Buy", picker.OnBuyCharacter, picker, handlers);
        picker.buttonNext = Button("ButtonNext", canvas, ">", picker.OnNext, picker, handlers);
        picker.buttonPrev = Button("ButtonPrev", canvas, "<", picker.OnPrev, picker, handlers);
        picker.busyPanel = Make.UI("BusyPanel", canvas);
        picker.busyPanel.SetActive(false);
    }

    // The picker plays its own press and release sounds; the handlers play the menu's.
    static Button Button(string name, Transform parent, string label, UnityEngine.Events.UnityAction onClick, CharacterPicker picker, ButtonHandlersSelector handlers)
    {
        return Make.Button(name, parent, label, onClick, () =>
        {
            // Each press and release reaches the picker first and then the handlers, with null
            // passed as the picker's argument.
            picker.ButtonPressed(null);
            handlers.OnButtonDown();
        }, () =>
        {
            picker.ButtonReleased(null);
            handlers.OnButtonUp();
        });
    }
}
