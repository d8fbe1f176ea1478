/*
 * Checks two UI helpers. TransparentRaycastCheck accepts a hit only where the sprite under it is
 * opaque, accepts every hit before its first frame, and removes itself when there is no sprite.
 * DeactivateOnAwake switches its object off only once.
 */
using Framework.Touch;
using Framework.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FrameworkTests
{
    // A 200x100 rect at screen (100, 50) showing the right half of a 4x1 atlas, the left half
    // transparent: x 0..100 is opaque, x 100..200 transparent.
    static TransparentRaycastCheck MakeButton(bool withSprite)
    {
        // Only pixel 2 is set opaque. The sprite rect from x 2, 2 wide, maps its left half of the
        // button onto that pixel.
        var texture = new Texture2D(4, 1);
        texture.SetPixel(2, 0, new Color(1, 1, 1, 1));
        var button = new GameObject("Button");
        var check = button.AddComponent<TransparentRaycastCheck>();
        var rect = (RectTransform)button.transform;
        rect.sizeDelta = new Vector2(200, 100);
        rect.position = new Vector2(100, 50);
        if (withSprite)
        {
            button.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(2, 0, 2, 1), new Vector2(0.5f, 0.5f));
        }
        return check;
    }

    [Fact]
    public void OpaqueHalfTakesHitsAndTransparentHalfDoesNot()
    {
        var check = MakeButton(true);
        // A frame runs Start, which the check needs before it tests alpha.
        Host.RunFrame();
        Assert.True(check.IsRaycastLocationValid(new Vector2(50, 50), null));
        Assert.False(check.IsRaycastLocationValid(new Vector2(150, 50), null));
    }

    [Fact]
    public void EveryHitCountsBeforeStart()
    {
        var check = MakeButton(true);
        Assert.True(check.IsRaycastLocationValid(new Vector2(150, 50), null));
    }

    [Fact]
    public void WithoutSpriteItAcceptsTheHitAndRemovesItself()
    {
        var check = MakeButton(false);
        Host.RunFrame();
        Assert.True(check.IsRaycastLocationValid(new Vector2(150, 50), null));
        // Unity's bool conversion of a destroyed component gives false.
        Assert.False(check);
        Assert.Null(check.gameObject.GetComponent<TransparentRaycastCheck>());
    }

    [Fact]
    public void DeactivateOnAwakeTurnsOffOnceOnly()
    {
        var panel = new GameObject("Panel");
        // Adding the component to an active object runs Awake at once, so the panel is already off
        // on the next line.
        panel.AddComponent<DeactivateOnAwake>();
        Assert.False(panel.activeSelf);
        panel.SetActive(true);
        // After the panel is turned back on, a frame runs and it stays on, because Awake does not
        // run again.
        Host.RunFrame();
        Assert.True(panel.activeSelf);
    }
}
