/*
 * Applies each command-line flag to the engine's settings before any scene exists, then registers
 * the scenes, loads the chosen one and steps five fixed frames before reading commands. Each line
 * of standard input then goes to Commands.Execute until input ends; the exit code is 0, or 2 after
 * an unrecognised argument prints the usage.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

namespace Host;

// The Unity player's part: registers the scenes, loads the first one and feeds it typed commands.
// usage: arcade-plane [SCENE] [--tier 1|2|3] [--deny-camera] [--camera-answer-delay S] [--seed N]   (commands on stdin, one a line)
public static class Program
{
    public static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        string scene = "Loading";

        // A flag that takes a value consumes the next argument with ++i; given last, it has no
        // value, fails the later checks and ends in the usage message.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--tier" && i + 1 < args.Length)
            {
                // "--tier 2" becomes "Tier2" and so GraphicsTier.Tier2; a value with no matching
                // tier makes Enum.Parse throw.
                Graphics.activeTier = (GraphicsTier)Enum.Parse(typeof(GraphicsTier), "Tier" + args[++i]);
            }
            else if (args[i] == "--seed" && i + 1 < args.Length)
            {
                // A fixed seed makes UnityEngine.Random give the same sequence on each run.
                UnityEngine.Random.InitState(int.Parse(args[++i]));
            }
            else if (args[i] == "--deny-camera")
            {
                Application.grantCameraOnRequest = false;
            }
            else if (args[i] == "--camera-answer-delay" && i + 1 < args.Length)
            {
                Application.cameraAnswerDelay = float.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (Array.IndexOf(Scenes.Names, args[i]) >= 0)
            {
                scene = args[i];
            }
            else
            {
                Console.Error.WriteLine("usage: arcade-plane [" + string.Join("|", Scenes.Names) + "] [--tier 1|2|3] [--deny-camera] [--camera-answer-delay S] [--seed N]");
                return 2;
            }
        }

        Scenes.Register();
        SceneManager.LoadScene(scene);

        // Five fixed steps let the loaded scene run its first frames before any command acts on
        // it.
        for (int i = 0; i < 5; i++)
        {
            Engine.Step(Engine.fixedStep);
        }

        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            Commands.Execute(line);
        }

        return 0;
    }
}
