using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The start: it does the engine's part. It loads the Game scene, then reads one command a line
    /// (wait SECONDS | down X Y | drag X Y | up X Y | click BUTTON | back | pause | resume) and prints
    /// what the screen shows after each.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start(args.Length > 0 && args[0] == "free-move");
            Console.WriteLine(Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                Console.WriteLine(Run(line));
            }
        }

        /// <summary>Starts the game; freeMove gives the player the free-move scheme (the start's `free-move` argument).</summary>
        public static void Start(bool freeMove = false)
        {
            Scenes.Setup(freeMove);
            Engine.Do(() => GameController.Instance.ReplaceTopScene("Game"));
            Engine.Run(2 * Engine.FrameTime);
        }

        /// <summary>Carries out one command and returns what the screen then shows.</summary>
        public static string Run(string command)
        {
            var words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            Func<int, float> number = i => float.Parse(words[i], CultureInfo.InvariantCulture);
            try
            {
                switch (words[0])
                {
                    case "wait": Engine.Run(number(1)); break;
                    case "down": Touch<IPointerDownHandler>(Pointer(number(1), number(2)), (h, p) => h.OnPointerDown(p)); break;
                    case "drag": Touch<IDragHandler>(Pointer(number(1), number(2)), (h, p) => h.OnDrag(p)); break;
                    case "up": Touch<IPointerUpHandler>(Pointer(number(1), number(2)), (h, p) => h.OnPointerUp(p)); break;
                    case "click":
                        var button = Engine.Live.OfType<Button>().FirstOrDefault(b => b.name == words[1] && b.gameObject.activeInHierarchy && b.interactable);
                        if (button == null) Debug.Log("No button " + words[1] + " to click");
                        else Engine.Do(() => button.onClick.Invoke());
                        Engine.Step();
                        break;
                    case "back": Engine.Press(KeyCode.Escape); Engine.Step(); break;
                    case "pause": Engine.Broadcast("OnApplicationPause", true); Engine.Step(); break;
                    case "resume": Engine.Broadcast("OnApplicationPause", false); Engine.Step(); break;
                    default: Debug.Log("Unknown command: " + command); break;
                }
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException) { Debug.Log("Unknown command: " + command); }
            return Screen();
        }

        static PointerEventData Pointer(float x, float y) { return new PointerEventData { position = new Vector2(x, y) }; }

        static void Touch<T>(PointerEventData pointer, Action<T, PointerEventData> send)
        {
            foreach (var handler in Engine.Live.Where(c => c.gameObject.activeInHierarchy).OfType<T>().ToList()) Engine.Do(() => send(handler, pointer));
            Engine.Step();
        }

        /// <summary>The view on top, the visible labels and buttons, and what was logged.</summary>
        public static string Screen()
        {
            var ui = GameObject.Find("/UI");
            var stack = ui == null ? null : ui.GetComponent<ViewStack>();
            var view = stack != null && stack.Top != null ? stack.Top.name
                : ui == null ? "-" : string.Join(", ", Enumerable.Range(0, ui.transform.childCount).Select(i => ui.transform.GetChild(i).gameObject)
                    .Where(g => g.activeSelf && g.GetComponent<Button>() == null && g.GetComponent<Text>() == null && g.GetComponent<GameFieldTouchArea>() == null).Select(g => g.name));
            var visible = Engine.Live.Where(c => c.gameObject.activeInHierarchy && ui != null && Engine.Root(c.gameObject) == ui).ToList();
            var lines = new List<string>
            {
                string.Format(CultureInfo.InvariantCulture, "[{0:0.00} s] view: {1}", Time.time, view),
                "labels: " + string.Join(" | ", visible.OfType<Text>().Where(t => t.text.Length > 0).Select(t => t.name + " " + t.text)),
                "buttons: " + string.Join(", ", visible.OfType<Button>().Where(b => b.interactable).Select(b => b.name)),
            };
            var player = PlayerController.Instance;
            if (player != null && player.gameObject.activeInHierarchy && GameObject.Find("/GameField") != null)
            {
                var stage = Engine.Live.OfType<Stage>().FirstOrDefault(st => st.GetComponent<BoxCollider2D>().bounds.Intersects(new Bounds(player.transform.position, Vector3.one * 0.1f)));
                var ball = player.HasBall() ? player.Ball.GetComponent<FireballCollisionHandler>() != null ? " with a fireball" : " with a ball" : "";
                var powers = (player.GetComponent<UnstopableCollisionHandler>() != null ? ", unstoppable" : "") +
                    (SlomoController.Instance.TimeModifier < 1f ? string.Format(CultureInfo.InvariantCulture, ", slow motion x{0:0.00}", SlomoController.Instance.TimeModifier) : "");
                var enemies = Engine.Live.OfType<EnemyController>().ToList();
                lines.Add(string.Format(CultureInfo.InvariantCulture, "field: {0} ({1}), player x {2:0.0}{3}, camera x {4:0.0}, {5} enemies ({6} knocked down){7}", stage == null ? "-" : stage.name.Replace("(Clone)", ""),
                    stage == null ? "-" : stage.FieldSetting.name, player.transform.position.x, ball, Camera.main.transform.position.x, enemies.Count,
                    enemies.Count(e => e.GetComponent<Collider2D>().isTrigger), powers));
            }
            lines.AddRange(Engine.TakeLog().Select(l => "  log: " + l));
            return string.Join(Environment.NewLine, lines);
        }
    }
}
