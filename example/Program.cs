// The host that the engine would be: builds the scene, runs frames of 1/30 s and passes a player's
// input, one command a line on standard input (see README).
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Host {
    public const float FRAME = 1.0f / 30.0f;

    /// <summary>
    /// Builds the scene and runs frames until the menu is up and its pop-ins are done.
    /// </summary>
    public static void Start () {
        Scene.Build();
        Wait(2.0f);
    }

    /// <summary>
    /// Runs one command, then a frame. An unknown command or name prints a line and changes nothing.
    /// </summary>
    public static void Execute (string line) {
        string[] words = line.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
        try {
            switch (words.Length == 0 ? string.Empty : words[0]) {
                case "": return;
                case "call": Call(Word(words, 1), Word(words, 2), words); break;
                case "click": Click(Word(words, 1)); break;
                case "ball": Ball(Word(words, 1)); break;
                case "drag": Drag(float.Parse(Word(words, 1), CultureInfo.InvariantCulture)); break;
                case "wait": Wait(float.Parse(Word(words, 1), CultureInfo.InvariantCulture)); return;
                case "show": Show(); return;
                default: throw new System.ArgumentException("unknown command " + words[0]);
            }
        } catch (System.Exception e) when (e is System.ArgumentException || e is System.FormatException) {
            System.Console.WriteLine("error: " + e.Message);
            return;
        }
        Engine.RunFrame(FRAME);
    }

    public static void Wait (float seconds) {
        for (int i = 0; i < Mathf.CeilToInt(seconds / FRAME - 0.001f); i++) {
            Engine.RunFrame(FRAME);
        }
    }

    private static string Word (string[] words, int index) {
        if (index >= words.Length) {
            throw new System.ArgumentException("missing argument after " + words[index - 1]);
        }
        return words[index];
    }

    /// <summary>
    /// Calls a public method of the scene's component of that type, as a button wired in the scene
    /// does, shown or not. Arguments are numbers, true or false and enum names; omitted ones take their default.
    /// </summary>
    private static void Call (string typeName, string methodName, string[] words) {
        System.Type type = typeof(GameController).Assembly.GetType(typeName);
        Object target = type == null ? null : Object.FindObjectOfType(type, true);
        MethodInfo method = target == null ? null : type.GetMethod(methodName);
        if (method == null) {
            throw new System.ArgumentException("no " + typeName + " with " + methodName + " in the scene");
        }
        ParameterInfo[] parameters = method.GetParameters();
        object[] values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++) {
            System.Type p = parameters[i].ParameterType;
            string word = i + 3 < words.Length ? words[i + 3] : null;
            values[i] = word == null ? parameters[i].DefaultValue : p.IsEnum ? System.Enum.Parse(p, word) : System.Convert.ChangeType(word, p, CultureInfo.InvariantCulture);
        }
        object result;
        try {
            result = method.Invoke(target, values);
        } catch (TargetInvocationException e) {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            throw;
        }
        if (method.ReturnType != typeof(void)) {
            System.Console.WriteLine(result);
        }
    }

    private static void Click (string name) {
        GameObject obj = GameObject.Find(name);
        IPointerClickHandler handler = obj == null ? null : obj.GetComponent<IPointerClickHandler>();
        if (handler == null) {
            throw new System.ArgumentException("nothing to click named " + name);
        }
        handler.OnPointerClick(new PointerEventData());
    }

    /// <summary>
    /// A contact of the ball in play: a trigger, or for Hoop a collision fast enough to sound.
    /// </summary>
    private static void Ball (string contact) {
        GameObject ball = GameController.instance.ball.gameObject;
        GameObject other = Engine.objects.Find(o => o.tag == contact);
        if (other == null || !ball.activeSelf) {
            throw new System.ArgumentException(other == null ? "no contact named " + contact : "no ball in play");
        }
        if (contact == "Hoop") {
            ball.SendMessage("OnCollisionEnter", new Collision(other.GetComponent<Collider>(), new Vector3(-10.0f, 0.0f, 0.0f)));
        } else {
            ball.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());
        }
    }

    /// <summary>
    /// Holds the mouse button down, moves it that far over five frames, then lets go.
    /// </summary>
    private static void Drag (float pixels) {
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        Input.mousePressed = true;
        Engine.RunFrame(FRAME);
        for (int i = 0; i < 5; i++) {
            Input.mousePosition.x += pixels / 5;
            Engine.RunFrame(FRAME);
        }
        Input.mousePressed = false;
    }

    private static void Show () {
        foreach (GameObject root in Engine.objects.FindAll(o => o.transform.parent == null)) {
            Show(root.transform, string.Empty);
        }
    }

    /// <summary>
    /// Prints an active object with what it shows and where it moved, turned or was scaled, then
    /// its active children, indented.
    /// </summary>
    private static void Show (Transform t, string indent) {
        if (!t.gameObject.activeSelf) {
            return;
        }
        string line = indent + t.name;
        UnityEngine.UI.Text text = t.GetComponent<UnityEngine.UI.Text>();
        ParticleSystem particles = t.GetComponent<ParticleSystem>();
        MeshRenderer renderer = t.GetComponent<MeshRenderer>();
        if (text != null) {
            line += " \"" + text.text.Replace("\n", "\\n") + "\"";
        }
        if (particles != null && particles.isPlaying) {
            line += " playing";
        }
        if (renderer != null && renderer.sharedMaterial != null) {
            line += " material " + renderer.sharedMaterial.name + (renderer.sharedMaterial.mainTexture != null ? " texture " + renderer.sharedMaterial.mainTexture.name : string.Empty);
        }
        if (t.position.sqrMagnitude > 0.0001f) {
            line += " at " + t.position;
        }
        if (t.localRotation.eulerAngles.sqrMagnitude > 0.0001f) {
            line += " turned " + t.localRotation.eulerAngles;
        }
        if ((t.localScale - Vector3.one).sqrMagnitude > 0.0001f) {
            line += " scale " + t.localScale;
        }
        System.Console.WriteLine(line);
        for (int i = 0; i < t.childCount; i++) {
            Show(t.GetChild(i), indent + "  ");
        }
    }
}

public static class Program {
    public static void Main () {
        Host.Start();
        string line;
        while ((line = System.Console.ReadLine()) != null) {
            if (System.Console.IsInputRedirected) {
                System.Console.WriteLine("> " + line);
            }
            Host.Execute(line);
        }
    }
}
