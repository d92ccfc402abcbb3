using UnityEngine;
using UnityEngine.UI;

public class GamePanel : MonoBehaviour
{
    // One tip for each step of the tutorial, the lesson of the board that Game.GuideFill lays.
    static readonly string[] GuideTips = new string[]
    {
        "Drop the 8 beside the 4: 4 divides 8, so the 8 takes it in and becomes 2.",
        "Drop the 3 between the two 3s: divisors that make up the whole number clear it.",
        "Drop the 5 among the 10s: a number divides every multiple around it.",
        "Drop the 24 among 2, 4, 6 and 8: together they make 24 and clear it.",
        "Drop the 2 left of the 4: a changed number goes on dividing its neighbours.",
        "Drop the 5 beside the other 5 to clear the board.",
    };

    public Text scoreText;
    public Text guideTip;               // a child of the Game rect: Game gives grid positions
    public RectTransform guideHand;     // the same
    public GameObject finishPanel;
    public Text finishText;

    internal long targetScore = 0;

    void Start()
    {
        UpdateLevel();
    }

    public void UpdateLevel()
    {
        finishPanel.SetActive(false);
        guideTip.gameObject.SetActive(false);
        targetScore = 0;
        scoreText.text = "0";
        Game.main.GameInit();
    }

    public void AddScore(int score)
    {
        targetScore += score;
        scoreText.text = targetScore.ToString();
    }

    public void DelayInterstitial(float delay)
    {
        Invoke("ShowInterstitial", delay);
    }

    void ShowInterstitial()
    {
        UIManager.selfInstance.VAinstance.ShowInterstitial();
    }

    public void UpdateGuideHand(bool isShow, Vector2 pos)
    {
        guideHand.gameObject.SetActive(isShow);
        guideHand.anchoredPosition = pos;
    }

    public void UpdateGuideTip(int step, Vector2 pos)
    {
        guideTip.text = GuideTips[step];
        (guideTip.transform as RectTransform).anchoredPosition = pos;
        guideTip.gameObject.SetActive(true);
    }

    public void GameFinish()
    {
        finishText.text = (Game.main.isEmptyEnd ? "Board cleared!" : "Board full!") + " Score: " + targetScore;
        finishPanel.SetActive(true);
        GameUser.Instance.lastGames.Clear();
        GameUser.Instance.lastWaits.Clear();
        GameUser.Save();
    }

    // The finish panel's button.
    public void OnRestart()
    {
        UpdateLevel();
    }

    // Keeps a running round after the tutorial, for Game.FillPlayerDots at the next start.
    void OnApplicationPause(bool pause)
    {
        Game game = Game.main;
        GameUser user = GameUser.Instance;
        if (!pause || game.status != Game.PLAYSTATUS.RUN || user.guideStep < 6)
        {
            return;
        }
        user.lastGames.Clear();
        for (int i = 0; i < game.cellSizeX; i++)
        {
            for (int j = 0; j < game.cellSizeY; j++)
            {
                user.lastGames.Add(game.dots[i][j] == null ? -1 : game.dots[i][j].number);
            }
        }
        user.lastWaits.Clear();
        for (int i = 0; i < game.waitDots.Length; i++)
        {
            if (game.waitDots[i] != null)
            {
                user.lastWaits.Add(game.waitDots[i].number);
            }
        }
        GameUser.Save();
    }
}
