using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameUser
{
    const string PrefsKey = "GameUser";
    internal static GameUser instance;

    public int guideStep = 0;
    // The board at the last pause, cell (i, j) at i * cellSizeY + j, -1 for an empty cell, and
    // the tray; both empty when there is nothing to resume.
    public List<long> lastGames = new List<long>();
    public List<long> lastWaits = new List<long>();

    // Loaded once from PlayerPrefs; defaults when nothing is stored.
    public static GameUser Instance
    {
        get
        {
            if (instance == null)
            {
                string json = PlayerPrefs.GetString(PrefsKey, "");
                instance = json == "" ? new GameUser() : JsonUtility.FromJson<GameUser>(json);
            }
            return instance;
        }
    }

    public static void Save()
    {
        PlayerPrefs.SetString(PrefsKey, JsonUtility.ToJson(Instance));
        PlayerPrefs.Save();
    }
}
