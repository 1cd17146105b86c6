/*
 * Swaps the Image between its active and passive sprites. If a Button is present, it also sets the
 * pressed sprite to the matching hover variant.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonAvailSwitcher : MonoBehaviour
{
    public Sprite passiveSprite;
    public Sprite activeSprite;
    public Sprite passiveSpriteHover;
    public Sprite activeSpriteHover;

    public void Activate(bool activate)
    {
        Sprite newSprite = activate ? activeSprite : passiveSprite;
        GetComponent<Image>().sprite = newSprite;

        Button butt = GetComponent<Button>();
        if (butt)
        {
            // SpriteState is a struct, so it is copied, changed and assigned back; changing the
            // copy alone would have no effect.
            SpriteState pressedSprite = butt.spriteState;
            newSprite = activate ? activeSpriteHover : passiveSpriteHover;
            pressedSprite.pressedSprite = newSprite;
            butt.spriteState = pressedSprite;
        }
    }
}
