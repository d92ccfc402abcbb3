// The host's part that Unity would do: builds the scene that a Unity project holds in its scene
// and prefab files, runs frames and drags with the mouse. The example and the tests share it.
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    public const float FrameTime = 1.0f / 60.0f;

    public static void Build()
    {
        GameObject canvasObject = new GameObject("Canvas");
        Canvas canvas = canvasObject.AddComponent<Canvas>();
        RectTransform canvasRect = canvasObject.transform as RectTransform;
        canvasRect.sizeDelta = new Vector2(1080.0f, 1920.0f);
        canvasRect.anchoredPosition = canvasRect.sizeDelta * 0.5f;   // the screen centre

        GameObject dotObject = new GameObject("dot");
        dotObject.SetActive(false);
        Dot dot = dotObject.AddComponent<Dot>();
        dot.image = dotObject.AddComponent<Image>();
        dot.numberText = Child(dotObject, "number").AddComponent<Text>();
        Host.AddResource("prefabs/dot", dotObject);
        foreach (string sound in new string[] { "pageflip", "pageflip_more", "dot_hand", "dot_release" })
        {
            Host.AddResource("sounds/" + sound, AudioClip.Create(sound, 1, 1, 44100, false));
        }

        GameObject uiObject = Child(canvasObject, "UIManager");
        UIManager ui = uiObject.AddComponent<UIManager>();
        ui.canvas = canvas;
        ui.VAinstance = uiObject.AddComponent<AdsInstance>();
        ui.VAinstance.gameAdDivisor = 10;

        GameObject gameObject = Child(canvasObject, "Game");
        gameObject.AddComponent<TouchBase>();
        Game game = gameObject.AddComponent<Game>();
        game.baseParent = Child(gameObject, "baseParent").transform as RectTransform;
        game.dotsParent = Child(gameObject, "dotsParent").transform as RectTransform;
        game.waitsParent = Child(gameObject, "waitsParent").transform as RectTransform;
        game.waitsParent.sizeDelta = new Vector2(1080.0f, 200.0f);
        game.cellSizeX = 5;
        game.offset = Vector2.zero;

        GameObject panelObject = Child(canvasObject, "GamePanel");
        GamePanel panel = panelObject.AddComponent<GamePanel>();
        panel.scoreText = Child(panelObject, "score").AddComponent<Text>();
        panel.guideTip = Child(gameObject, "guideTip").AddComponent<Text>();
        panel.guideTip.gameObject.SetActive(false);
        panel.guideHand = Child(gameObject, "guideHand").transform as RectTransform;
        panel.guideHand.gameObject.SetActive(false);
        panel.finishPanel = Child(panelObject, "finishPanel");
        panel.finishText = panel.finishPanel.AddComponent<Text>();
        panel.finishPanel.SetActive(false);
        ui.gamePanel = panel;
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent.transform);
        return child;
    }

    public static void Run(float seconds)
    {
        for (int i = 0; i < Mathf.RoundToInt(seconds / FrameTime); i++)
        {
            Host.RunFrame(FrameTime);
        }
    }

    // Presses on tray slot SLOT, moves so that the held dot, drawn 0.8 cell above the finger, is
    // over cell (COL, ROW), and lets go: a frame each.
    public static void Drag(int slot, int col, int row)
    {
        Game game = Game.main;
        Vector2 centre = (UIManager.selfInstance.canvas.transform as RectTransform).anchoredPosition;
        Vector2 trayShift = new Vector2(0.0f, game.waitsParent.sizeDelta.y * 0.5f + (game.transform as RectTransform).sizeDelta.y * 0.5f);
        Vector2 cellPoint = centre + game.zeroPos + new Vector2(col, row - 0.8f) * game.cellWidth;
        Host.SetMouse(true, centre + game.waitDotsPos[slot] - trayShift);
        Host.RunFrame(FrameTime);
        Host.SetMouse(true, cellPoint);
        Host.RunFrame(FrameTime);
        Host.SetMouse(false, cellPoint);
        Host.RunFrame(FrameTime);
    }
}
