/*
 * Drives the game from text commands. Main boots a fresh engine with the home scene, then reads
 * one command per line and hands it to Run, which captures what the command prints, echoes it and
 * returns it. Do turns the words into an action: wait steps frames, the input commands set the
 * static Input fields before a frame, the contact commands send trigger or collision messages
 * straight to both objects, and any other word is taken as a button tap. Every command except
 * wait, drag, show and an empty line ends with one Engine.Step, so the scripts react within that
 * frame.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Unity's part: registers the two scenes, loads "home", runs the frames and turns typed commands
/// into taps, keys, a mouse drag and contacts.
/// </summary>
public static class Host {

    static void Main() {
        Boot();
        Console.WriteLine("home loaded; type a command a line (see README)");
        string line;
        while ((line = Console.ReadLine()) != null) {
            // When input comes from a file or pipe, the typed command is not on screen, so it is
            // echoed ahead of its output to keep the transcript readable.
            if (Console.IsInputRedirected) {
                Console.WriteLine("> " + line);
            }
            // Any exception, such as a bad number or an index past the live balls, is reported and
            // the loop goes on with the next line; frames the command already stepped stay
            // stepped.
            try {
                Run(line);
            }
            catch (Exception e) {
                Console.WriteLine("error: " + e.Message);
            }
        }
    }

    public static void Boot() {
        Setup();
        Load("home");
    }

    /// <summary>A fresh engine and first launch: nothing saved, no scene loaded yet.</summary>
    public static void Setup() {
        // Reset also empties the scene registry, so the AddScene calls must come after it.
        Engine.Reset();
        // Cleared so that neither static field keeps an object from an earlier boot.
        SoundManager.instance = null;
        GameManager.instance = null;
        RCC_Settings.Instance = new RCC_Settings();
        Application.identifier = "com.example.tablegame";
        Engine.AddScene("home", Scenes.Home);
        Engine.AddScene("game", Scenes.Game);
    }

    public static void Load(string scene) {
        // LoadScene only marks the scene as pending; this Step runs its builder, wakes the new
        // root objects and gives them their first Start and Update in the same frame.
        SceneManager.LoadScene(scene);
        Engine.Step();
    }

    /// <summary>Runs one command and returns what it printed.</summary>
    public static string Run(string line) {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        // Everything printed during the command goes to the buffer, including engine prints such
        // as sounds and scene loads; the finally restores the console and echoes the buffer even
        // when the command throws, so partial output is kept.
        Console.SetOut(output);
        try {
            // Repeated spaces are dropped; a blank line gives no words, which Do ignores without
            // stepping a frame.
            Do(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
        }
        finally {
            Console.SetOut(console);
            console.Write(output);
        }
        return output.ToString();
    }

    static void Do(string[] w) {
        switch (w.FirstOrDefault()) {
            case null:
                return;
            case "wait":
                // Steps whole frames of Engine.frameTime (0.02 s): wait 1 runs 50 frames while t
                // goes from 0 to 0.98, and the 0.001 slack keeps float error in the summed t from
                // adding a 51st. Game time moves less when Time.timeScale is below 1.
                for (float t = 0; t < float.Parse(w[1], CultureInfo.InvariantCulture) - 0.001f; t += Engine.frameTime) {
                    Engine.Step();
                }
                return;
            case "key":
                // Parsed by name ignoring case, e.g. key p gives KeyCode.P; the Step after the
                // switch sees it and then clears it, so it counts for one frame only.
                Input.keyDown = Enum.Parse<KeyCode>(w[1], true);
                break;
            case "drag":
                Transform target = Engine.Find<CamRotate>()[0].target;
                // The first frame presses the button at x = 0; the second moves it to the given x
                // while it is still held, so the script sees a press and then a horizontal move of
                // that size.
                Input.mouseDown = Input.mouseHeld = true;
                Input.mousePosition = Vector3.zero;
                Engine.Step();
                Input.mousePosition = new Vector3(float.Parse(w[1], CultureInfo.InvariantCulture), 0, 0);
                Engine.Step();
                // Only the held flag is cleared here, since Step already reset mouseDown after the
                // first frame; no further frame is run.
                Input.mouseHeld = false;
                Console.WriteLine($"showroom turned to {Yaw(target):F1} degrees");
                return;
            case "pot":
                // The number indexes the live balls in scene order, and cars count among them; the
                // first hole found is the one used.
                Contact("OnTriggerEnter", LiveBalls()[int.Parse(w[1])], Engine.Find<HoleScript>()[0].gameObject);
                break;
            case "out":
                Contact("OnTriggerEnter", LiveBalls()[int.Parse(w[1])], Engine.Find<Collider>().First(c => c.CompareTag("Boundary")).gameObject);
                break;
            case "fall":
                Contact("OnTriggerEnter", Vehicle(), Engine.Find<HoleScript>()[0].gameObject);
                break;
            case "bump":
                // Any word other than car picks a ball, e.g. bump ball 5 drives at speed 5 into
                // the last live ball.
                Bump(w[1] == "car" ? "Cars" : "Balls", float.Parse(w[2], CultureInfo.InvariantCulture));
                break;
            case "show":
                Show();
                return;
            default:
                Tap(w);
                break;
        }
        // One frame lets the scripts act on the input or messages in Update, coroutines and Invoke
        // timers.
        Engine.Step();
    }

    /// <summary>
    /// A tap on the button wired to Class.Method [n], on a shown object, or on the button Scenes.wired
    /// names for it: a hidden or locked button takes none.
    /// </summary>
    static void Tap(string[] w) {
        string[] handler = w[0].Split('.');
        // The whole command is tried first, so LevelSelection.SelectLevel 3 finds the Level3
        // button, then the first word alone. A button without a Button component counts as
        // unlocked.
        GameObject button = Scenes.wired.GetValueOrDefault(string.Join(" ", w)) ?? Scenes.wired.GetValueOrDefault(w[0]);
        if (button != null && !(button.activeInHierarchy && (button.GetComponent<Button>()?.interactable ?? true))) {
            Console.WriteLine("that button is hidden or locked");
            return;
        }
        // With a wired button, the script may sit on a hidden object, e.g. LevelSelection on its
        // hidden panel while the opponent panel is shown; without one, only a script on a shown
        // object counts. The first type whose name matches is used.
        MonoBehaviour script = Engine.Find<MonoBehaviour>()
            .FirstOrDefault(b => b.GetType().Name == handler[0] && (button != null || b.gameObject.activeInHierarchy));
        // GetMethod looks at public methods only, so a private handler is reported as no button
        // here.
        MethodInfo method = script?.GetType().GetMethod(handler[1]);
        if (method == null) {
            Console.WriteLine("no button for " + w[0] + " here");
            return;
        }
        // The optional number becomes the handler's argument. SendMessage reaches every script on
        // that object that has the method.
        script.gameObject.SendMessage(handler[1], w.Length > 1 ? int.Parse(w[1]) : null);
    }

    /// <summary>
    /// Prefab balls under the inactive Prefabs root are never included, because Engine.Find leaves
    /// them out.
    /// </summary>
    static List<GameObject> LiveBalls() =>
        Engine.Find<BallsController>().Where(b => b.gameObject.activeInHierarchy).Select(b => b.gameObject).ToList();

    /// <summary>
    /// Engine.Find leaves out the prefab vehicles, so this is a vehicle placed in the scene; when
    /// there is none, First throws.
    /// </summary>
    static GameObject Vehicle() => Engine.Find<CarController>().First(c => c.gameObject.activeInHierarchy).gameObject;

    /// <summary>Both sides of a trigger contact get OnTriggerEnter with the other's collider.</summary>
    static void Contact(string message, GameObject a, GameObject b) {
        a.SendMessage(message, b.GetComponent<Collider>());
        b.SendMessage(message, a.GetComponent<Collider>());
    }

    /// <summary>The player's vehicle drives into the last live ball or car, away from those potted first.</summary>
    static void Bump(string tag, float speed) {
        GameObject car = Vehicle();
        // LiveBalls holds cars too, so the tag picks the kind; Last throws when none of that tag
        // is left.
        GameObject other = LiveBalls().Last(b => b.CompareTag(tag));
        // Both sides get the same relative velocity along the vehicle's facing, e.g. speed 5
        // facing +z gives (0, 0, 5).
        Vector3 velocity = car.transform.forward * speed;
        car.SendMessage("OnCollisionEnter", Hit(other, velocity));
        other.SendMessage("OnCollisionEnter", Hit(car, velocity));
        // Printed after the handlers ran, so it shows what they set; no frame has been stepped
        // yet.
        Console.WriteLine($"{other.name} velocity {other.GetComponent<Rigidbody>().velocity}, vehicle drag {car.GetComponent<Rigidbody>().drag}");
    }

    static Collision Hit(GameObject other, Vector3 velocity) => new Collision {
        gameObject = other, relativeVelocity = velocity,
        contacts = new[] { new ContactPoint { otherCollider = other.GetComponent<Collider>() } }
    };

    /// <summary>
    /// The heading of the facing in degrees, folded into 0 to 360: forward (1, 0, 0) gives 90, (0,
    /// 0, -1) gives 180, and (-1, 0, 0) gives -90 + 360 = 270.
    /// </summary>
    static double Yaw(Transform t) => (Math.Atan2(t.forward.x, t.forward.z) * 180 / Math.PI + 360) % 360;

    /// <summary>Every active text, the shown panels, buttons and icons, the live balls and a few values.</summary>
    static void Show() {
        foreach (Text text in Engine.Find<Text>().Where(t => t.gameObject.activeInHierarchy)) {
            Console.WriteLine(text.name + ": " + text.text);
        }
        // Matched by name ending, so only objects named ...Panel, ...Button or ...Icon are listed,
        // in scene order.
        Console.WriteLine("shown: " + string.Join(", ", Engine.Find<Transform>().Where(t => t.gameObject.activeInHierarchy)
            .Select(t => t.name).Where(n => n.EndsWith("Panel") || n.EndsWith("Button") || n.EndsWith("Icon"))));
        foreach (GameObject ball in LiveBalls()) {
            Console.WriteLine($"{ball.name} at {ball.transform.position}");
        }
        // Coins reads as 0 when it was never saved.
        Console.WriteLine($"coins saved {PlayerPrefs.GetInt("Coins")}, volume {AudioListener.volume}, time scale {Time.timeScale}");
    }
}
