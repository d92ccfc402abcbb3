using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's state is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    // A new start of the program with nothing saved but the tutorial step; a board ("COL,ROW=N"
    // apart by spaces) and a tray are restored when given, as Game.FillPlayerDots does.
    static void Start(int guideStep, string board = null, params long[] tray)
    {
        File.Delete("playerprefs.json");
        Host.Reset();
        GameUser.instance = null;
        GameUser.Instance.guideStep = guideStep;
        if (board != null)
        {
            for (int k = 0; k < 5 * 7; k++)
            {
                GameUser.Instance.lastGames.Add(-1);
            }
            foreach (string cell in board.Split(' ', System.StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = cell.Split(',', '=');
                GameUser.Instance.lastGames[int.Parse(parts[0]) * 7 + int.Parse(parts[1])] = long.Parse(parts[2]);
            }
            GameUser.Instance.lastWaits.AddRange(tray);
        }
        Scene.Build();
        Scene.Run(6.0f);
    }

    // The board as its labels show it, in the format that Start takes.
    static string Board()
    {
        List<string> cells = new List<string>();
        for (int i = 0; i < Game.main.cellSizeX; i++)
        {
            for (int j = 0; j < Game.main.cellSizeY; j++)
            {
                if (Game.main.dots[i][j] != null)
                {
                    cells.Add(i + "," + j + "=" + Game.main.dots[i][j].numberText.text);
                }
            }
        }
        return string.Join(" ", cells);
    }

    [Fact]
    public void RoundStartsWithNoNeighboursDividingAndAFullTray()
    {
        Start(6);

        Dot[][] dots = Game.main.dots;
        Assert.Equal(5, dots.Length);
        Assert.Equal(7, dots[0].Length);
        Assert.True(Board().Split(' ').Length >= 10);
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 7; j++)
            {
                foreach (Dot next in new Dot[] { i + 1 < 5 ? dots[i + 1][j] : null, j + 1 < 7 ? dots[i][j + 1] : null })
                {
                    if (dots[i][j] != null && next != null)
                    {
                        Assert.False(dots[i][j].number % next.number == 0 || next.number % dots[i][j].number == 0);
                    }
                }
            }
        }
        Assert.All(Game.main.waitDots, dot => Assert.NotEqual("", dot.numberText.text));
    }
}
