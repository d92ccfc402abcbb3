/*
 * Drives the game through xUnit. Each test clears the saved preferences file and the user object,
 * builds the scene, drags tray dots onto board cells and runs the scene for a set number of
 * seconds. It then reads the board back from the dots' labels. Expected boards are written as
 * cells ordered by column, then row, because that is the order Board walks the grid. Reopen keeps
 * the saved file and Start deletes it, so the pause and tutorial tests can check what survives a
 * restart.
 */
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
        // File.Delete does nothing when the file is absent, so the first test runs the same way as
        // later ones.
        File.Delete("playerprefs.json");
        Host.Reset();
        GameUser.instance = null;
        GameUser.Instance.guideStep = guideStep;
        if (board != null)
        {
            // The 35 entries are indexed column * 7 + row, and -1 marks an empty cell; for
            // example, "2,3=11" sets index 2 * 7 + 3 = 17.
            for (int k = 0; k < 5 * 7; k++)
            {
                GameUser.Instance.lastGames.Add(-1);
            }
            foreach (string cell in board.Split(' ', System.StringSplitOptions.RemoveEmptyEntries))
            {
                // Splitting on both ',' and '=' turns "2,3=11" into the column, the row and the
                // number.
                string[] parts = cell.Split(',', '=');
                GameUser.Instance.lastGames[int.Parse(parts[0]) * 7 + int.Parse(parts[1])] = long.Parse(parts[2]);
            }
            // The tray is only stored together with a board, so a call with no board ignores any
            // tray values.
            GameUser.Instance.lastWaits.AddRange(tray);
        }
        Open();
    }

    static void Open()
    {
        Scene.Build();
        Scene.Run(6.0f);
    }

    // The program ends and starts again, with what it saved.
    static void Reopen()
    {
        // Unlike Start, this keeps playerprefs.json, so the new run loads what the last one saved.
        Host.Reset();
        GameUser.instance = null;
        Open();
    }

    static void Drop(int slot, int col, int row)
    {
        Scene.Drag(slot, col, row);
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
                    // The label text is read rather than the number field, so the result is what
                    // the player sees.
                    cells.Add(i + "," + j + "=" + Game.main.dots[i][j].numberText.text);
                }
            }
        }
        // An empty board gives "", and the tutorial steps compare against that.
        return string.Join(" ", cells);
    }

    [Fact]
    public void RoundStartsWithNoNeighboursDividingAndAFullTray()
    {
        Start(6);

        Dot[][] dots = Game.main.dots;
        Assert.Equal(5, dots.Length);
        Assert.Equal(7, dots[0].Length);
        // "".Split(' ') has one element, so this check needs at least ten real cells, not just a
        // non-empty string.
        Assert.True(Board().Split(' ').Length >= 10);
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 7; j++)
            {
                // Only the right and lower neighbours are checked, which covers each adjacent pair
                // exactly once; cells past the edge become null.
                foreach (Dot next in new Dot[] { i + 1 < 5 ? dots[i + 1][j] : null, j + 1 < 7 ? dots[i][j + 1] : null })
                {
                    if (dots[i][j] != null && next != null)
                    {
                        // Neither number may divide the other; for example, a 7 beside a 14 fails
                        // because 14 % 7 == 0.
                        Assert.False(dots[i][j].number % next.number == 0 || next.number % dots[i][j].number == 0);
                    }
                }
            }
        }
        Assert.All(Game.main.waitDots, dot => Assert.NotEqual("", dot.numberText.text));
    }

    [Fact]
    public void TutorialTeachesWithSixBoardsThenStartsARound()
    {
        Start(0);
        GamePanel panel = UIManager.selfInstance.gamePanel;
        Assert.True(panel.guideHand.gameObject.activeSelf);

        // Each step's board is read after its chain and before the next step's board comes, 0.64 s
        // after the end check; step 4's chain has four steps, 0.7 s apart.
        GuideStep(1, 2, 3, 1.5f, "2,3=2");
        GuideStep(1, 2, 3, 1.5f, "");
        GuideStep(1, 2, 3, 1.5f, "1,3=2 2,2=2 2,4=2 3,3=2");
        GuideStep(1, 2, 3, 1.5f, "");
        // The fifth step's four-part chain needs 4 × 0.7 = 2.8 s, so it gets 3.0 s; 1.5 s would
        // read the board mid-chain.
        GuideStep(1, 1, 3, 3.0f, "4,3=5");
        GuideStep(2, 3, 3, 1.5f, "");

        Assert.True(Board().Split(' ').Length >= 10);
        Assert.All(Game.main.waitDots, dot => Assert.NotNull(dot));
        Assert.False(panel.guideTip.gameObject.activeSelf);
        Assert.False(panel.guideHand.gameObject.activeSelf);
        Reopen();
        // The saved step is 6, the same value the other tests pass to Start to skip the tutorial.
        Assert.Equal(6, GameUser.Instance.guideStep);
    }

    static void GuideStep(int slot, int col, int row, float seconds, string after)
    {
        Scene.Drag(slot, col, row);
        Scene.Run(seconds);
        Assert.Equal(after, Board());
        Scene.Run(3.0f);
    }

    [Theory]
    [InlineData(2, 3, "1,1=7 2,3=11", "1")]     // onto an empty cell: placed
    [InlineData(1, 1, "1,1=7", "0")]            // onto a taken cell: back to the slot
    [InlineData(5, 3, "1,1=7", "0")]            // off the board: back to the slot
    public void DropPlacesOnEmptyCellsOnly(int col, int row, string board, string score)
    {
        // An 11 and a 7 do not divide each other, so a placed 11 merges with nothing and adds just
        // 1 to the score.
        Start(6, "1,1=7", 11, 11, 11);

        Drop(0, col, row);

        Assert.Equal(board, Board());
        Assert.Equal(score, UIManager.selfInstance.gamePanel.scoreText.text);
        for (int i = 0; i < 3; i++)
        {
            // Every slot's dot must be back within one unit of its rest position, checked as a
            // squared distance below 1.
            Vector2 offSlot = (Game.main.waitDots[i].transform as RectTransform).anchoredPosition - Game.main.waitDotsPos[i];
            Assert.True(offSlot.sqrMagnitude < 1.0f);
        }
    }

    [Theory]
    [InlineData("1,3=3", 12, "2,3=4")]                  // a divisor is absorbed
    [InlineData("1,3=4 3,3=6", 12, "")]                 // divisors that make up the number clear it
    [InlineData("1,3=6 3,3=9", 3, "1,3=2 3,3=3")]       // a number divides its multiples
    [InlineData("1,3=3 3,3=8", 12, "3,3=2")]            // 12 becomes 4, and the 4 divides the 8
    public void Merges(string board, long number, string after)
    {
        Start(6, board, number, number, number);

        // Cell 2,3 lies between 1,3 and 3,3, so the dropped dot has both board dots as neighbours.
        Drop(0, 2, 3);

        Assert.Equal(after, Board());
    }

    [Fact]
    public void RoundEndsClearedOrFilledAndRestarts()
    {
        GamePanel panel;
        Start(6, "1,3=3", 3, 3, 3);
        // The 3 divides the 3 on the board and the board empties, which ends the round as cleared.
        Drop(0, 2, 3);
        panel = UIManager.selfInstance.gamePanel;
        Assert.True(panel.finishPanel.activeSelf);
        Assert.Equal("Board cleared! Score: 1", panel.finishText.text);

        List<string> cells = new List<string>();
        // Starting at k = 1 fills every cell except 0,0; for example, k = 8 gives "1,1=7".
        for (int k = 1; k < 5 * 7; k++)
        {
            cells.Add(k / 7 + "," + k % 7 + "=7");
        }
        Start(6, string.Join(" ", cells), 11, 11, 11);
        // The 11 fills the last empty cell and divides no 7, so the round ends as full.
        Drop(0, 0, 0);
        panel = UIManager.selfInstance.gamePanel;
        Assert.True(panel.finishPanel.activeSelf);
        Assert.Equal("Board full! Score: 1", panel.finishText.text);

        panel.OnRestart();
        Scene.Run(6.0f);
        Assert.False(panel.finishPanel.activeSelf);
        Assert.Equal("0", panel.scoreText.text);
        Assert.Equal(Game.PLAYSTATUS.RUN, Game.main.status);
        // The restarted round does not carry over the old board, whose dots were all 7 except the
        // placed 11.
        Assert.DoesNotContain("=11", Board());
    }

    [Fact]
    public void PauseKeepsARoundUntilItIsFinished()
    {
        Start(6);
        string board = Board();
        long[] tray = new long[] { Game.main.waitDots[0].number, Game.main.waitDots[1].number, Game.main.waitDots[2].number };
        // Pausing saves the round, so reopening shows the same board and the same three tray
        // numbers.
        UIManager.selfInstance.gamePanel.SendMessage("OnApplicationPause", true);
        Reopen();
        Assert.Equal(board, Board());
        Assert.Equal(tray, new long[] { Game.main.waitDots[0].number, Game.main.waitDots[1].number, Game.main.waitDots[2].number });

        Start(6, "1,3=3", 3, 3, 3);
        UIManager.selfInstance.gamePanel.SendMessage("OnApplicationPause", true);
        // This drop clears the board after the save, so reopening must not bring back the saved
        // 1,3=3.
        Drop(0, 2, 3);
        Reopen();
        Assert.NotEqual("1,3=3", Board());
    }

    [Fact]
    public void DropsBringAnAdAndANewDotOnTheirCount()
    {
        Start(6, "0,0=7", 11, 11, 11);
        UIManager.selfInstance.VAinstance.gameAdDivisor = 3;
        TextWriter console = System.Console.Out;
        StringWriter output = new StringWriter();
        // Console output is captured so the test can see whether an interstitial ad was printed.
        System.Console.SetOut(output);

        Drop(0, 2, 3);
        Assert.DoesNotContain("ad: interstitial", output.ToString());
        Assert.Equal("0,0=7 2,3=11", Board());
        Drop(1, 4, 6);
        // The console is restored before the final checks.
        System.Console.SetOut(console);

        Assert.Contains("ad: interstitial", output.ToString());
        // That is the 7, the two placed 11s and one new dot added on the second drop.
        Assert.Equal(4, Board().Split(' ').Length);
    }

    [Fact]
    public void TouchDuringAChainIsIgnored()
    {
        Start(6, "1,3=3", 12, 7, 7);

        Scene.Drag(0, 2, 3);
        // This drag comes while the 12 is still merging with the 3, so it is ignored and slot 1
        // keeps its 7.
        Scene.Drag(1, 4, 6);
        Scene.Run(6.0f);

        Assert.Equal("2,3=4", Board());
        Assert.Equal("7", Game.main.waitDots[1].numberText.text);
    }
}
