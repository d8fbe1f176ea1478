using System;
using Framework.Touch;
using Framework.Utils;
using UnityEngine;
using UnityEngine.UI;

class Program
{
    static void Main()
    {
        Framework();
    }

    // The engine's part for 002_Framework: build the objects, run a frame, and ask the components.
    static void Framework()
    {
        var texture = new Texture2D(2, 1);
        texture.SetPixel(0, 0, new Color(1, 1, 1, 1));
        texture.SetPixel(1, 0, new Color(1, 1, 1, 0));
        texture.Apply();

        var button = new GameObject("Button");
        RectTransform rect = button.AddComponent<RectTransform>();
        rect.sizeDelta = new Vector2(200, 100);
        rect.position = new Vector2(100, 50);
        button.AddComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, 2, 1), new Vector2(0.5f, 0.5f));
        var check = button.AddComponent<TransparentRaycastCheck>();
        Host.RunFrame();

        // The rect spans x 0..200, so x 50 is over the opaque half and x 150 over the transparent one.
        Console.WriteLine("opaque half: " + check.IsRaycastLocationValid(new Vector2(50, 50), null));
        Console.WriteLine("transparent half: " + check.IsRaycastLocationValid(new Vector2(150, 50), null));

        var panel = new GameObject("Panel");
        panel.AddComponent<DeactivateOnAwake>();
        Console.WriteLine("after Awake: activeSelf " + panel.activeSelf);
        panel.SetActive(true);
        Host.RunFrame();
        Console.WriteLine("after SetActive(true): activeSelf " + panel.activeSelf);
    }
}
