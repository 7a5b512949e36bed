// Хост: то, что в игре делает Unity, и не больше: список сборки, кадры и ввод строками.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public static class Program
{
    private const string Help = "commands: move X Y, jump, crouch, stand, interact, click NAME [VALUE], wait SECONDS";

    public static void Main(string[] args)
    {
        // Invariant culture makes float.Parse read "1.5" with a dot on any system locale, and the
        // printed positions use dots too.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        bool quit = false;
        // Application.Quit raises quitting, which sets this flag, so the menu's Exit ends the loop
        // before the next line is read.
        Application.quitting += () => quit = true;

        Scenes.Register();
        // The first argument names a registered scene; with none the host starts in SampleScene,
        // the menu.
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "SampleScene");
        // LoadPending runs at the start of Step, so this first step builds the scene and calls
        // Awake and Start before anything is printed.
        Frames.Step();
        Print();

        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            try
            {
                Execute(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                // Значение не читается: как неизвестная команда
                Console.WriteLine(Help);
            }
            Print();
        }
    }

    private static void Execute(string[] words)
    {
        // Shared context for the commands that carry no value; its ReadValue gives the default.
        var performed = new InputAction().Trigger(InputActionPhase.Performed);
        switch (words.FirstOrDefault())
        {
            case "move" when words.Length == 3:
                // For "move 1 0" both handlers get the vector (1, 0), so walking and climbing
                // scripts each receive it; an unreadable number throws FormatException, which Main
                // answers with the help text.
                var move = new InputAction().Trigger(InputActionPhase.Performed, new Vector2(float.Parse(words[1]), float.Parse(words[2])));
                Press(move, "OnMove", "OnClimbMove");
                break;
            case "jump":
                Press(performed, "OnJump", "OnClimbJump");
                break;
            case "crouch":
                Press(performed, "OnCrouch");
                break;
            case "stand":
                Press(new InputAction().Trigger(InputActionPhase.Canceled), "OnCrouch");
                break;
            case "interact":
                Press(performed, "OnInteract");
                break;
            case "click" when words.Length >= 2:
                // Words after the name become string arguments: "click UpdateValueUI 50" sends
                // "50", which Send converts to the method's parameter type.
                Send(words[1], words.Skip(2).ToArray<object>());
                Frames.Step();
                break;
            case "wait" when words.Length == 2:
                // Run rounds to whole 0.02 s steps: "wait 1" runs 50 frames.
                Frames.Run(float.Parse(words[1]));
                break;
            default:
                Console.WriteLine(Help);
                break;
        }
    }

    // Действие уходит включённым скриптам сцены, у которых есть такой метод, затем идёт кадр
    private static void Press(InputAction.CallbackContext context, params string[] methods)
    {
        foreach (string method in methods)
            Send(method, context);
        Frames.Step();
    }

    // Значение кнопки или слайдера приходит в типе параметра метода, как в Unity
    private static void Send(string method, params object[] arguments)
    {
        foreach (var script in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(s => s.enabled))
        {
            MethodInfo info = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
            ParameterInfo[] parameters = info?.GetParameters();
            // Methods whose parameter count differs from the given arguments are skipped, so
            // "click UpdateValueUI" without a value calls nothing on a one-parameter method;
            // conversion runs before Invoke, so a bad value reaches Main's catch as a plain
            // FormatException.
            if (parameters?.Length == arguments.Length)
                info.Invoke(script, arguments.Select((a, i) => a is string word ? Convert.ChangeType(word, parameters[i].ParameterType) : a).ToArray());
        }
    }

    private static void Print()
    {
        Scene scene = SceneManager.GetActiveScene();
        var parts = new List<string> { $"{scene.name} ({scene.buildIndex})" };
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
            parts.Add($"player {(Vector2)player.transform.position} HP {player.GetComponent<HealthSystem>().GetCurrentHP()}");
        // Each enabled TMP_Text is quoted, so on-screen texts such as prompts and dialogue appear
        // in the status line.
        parts.AddRange(UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(t => t.enabled).Select(t => $"\"{t.text}\""));
        Console.WriteLine(string.Join(" | ", parts));
    }
}
