using UnityEngine;

public class UIManager : MonoBehaviour
{
    public static UIManager selfInstance;

    public Canvas canvas;
    public GamePanel gamePanel;
    public AdsInstance VAinstance;

    private void Awake()
    {
        selfInstance = this;
    }

    // Reseeds Random; -1 takes a seed from the clock.
    public static void UpdateRandomState(int seed)
    {
        Random.InitState(seed == -1 ? (int)System.DateTime.Now.Ticks : seed);
    }
}
