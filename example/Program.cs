// The start: does Unity's part for the game (see Scene.cs), reads one action a line from standard
// input and prints the screen after it.
using System;
using UnityEngine;

class Program
{
    const float SettleTime = 6.0f;

    static void Main()
    {
        Scene.Build();
        Scene.Run(SettleTime);
        PrintScreen();
        GamePanel panel = UIManager.selfInstance.gamePanel;
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int slot, col, row;
            if (words.Length == 4 && words[0] == "drag" && int.TryParse(words[1], out slot) && slot >= 0 && slot < 3
                && int.TryParse(words[2], out col) && int.TryParse(words[3], out row))
            {
                Scene.Drag(slot, col, row);
            }
            else if (words.Length == 1 && words[0] == "restart" && panel.finishPanel.activeSelf)
            {
                panel.OnRestart();
            }
            else
            {
                Console.WriteLine("commands: drag SLOT COL ROW (slot 0 to 2, column and row from 0 at the bottom left), restart (when the round is finished), quit");
                continue;
            }
            Scene.Run(SettleTime);
            PrintScreen();
        }
        panel.SendMessage("OnApplicationPause", true);
    }

    static void PrintScreen()
    {
        Game game = Game.main;
        GamePanel panel = UIManager.selfInstance.gamePanel;
        for (int j = game.cellSizeY - 1; j >= 0; j--)
        {
            string row = "";
            for (int i = 0; i < game.cellSizeX; i++)
            {
                row += Label(game.dots[i][j]).PadLeft(4);
            }
            Console.WriteLine(row);
        }
        string tray = "tray:";
        foreach (Dot dot in game.waitDots)
        {
            tray += " " + Label(dot);
        }
        Console.WriteLine(tray);
        Console.WriteLine("score: " + panel.scoreText.text);
        if (panel.guideTip.gameObject.activeSelf)
        {
            Console.WriteLine("tip: " + panel.guideTip.text);
        }
        if (panel.guideHand.gameObject.activeSelf)
        {
            Vector2 cell = (panel.guideHand.anchoredPosition - game.zeroPos) * (1.0f / game.cellWidth);
            Console.WriteLine(string.Format("hand: at column {0:0.0}, row {1:0.0}", cell.x, cell.y));
        }
        if (panel.finishPanel.activeSelf)
        {
            Console.WriteLine("finish: " + panel.finishText.text);
        }
    }

    static string Label(Dot dot)
    {
        return dot == null ? "." : dot.numberText.text;
    }
}
