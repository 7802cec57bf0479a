// The game's start, doing the Unity player's part: `server [port] [max clients]` runs the Photon server
// stand-in; `play [script]` loads scene 0, steps frames of 0.02 s paced in real time and takes input
// commands from the script, or from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Game time, in seconds, before which Play takes no new command; only the "wait" command sets
    /// it, and it starts at zero, so commands are taken from the first frame.
    /// </summary>
    static float waitUntil;

    public static void Main(string[] args)
    {
        if (args.Length > 0 && args[0] == "server")
        {
            // The port defaults to 5055 and the client limit to 100, so `server` alone serves 100
            // clients on port 5055.
            var server = new PhotonServer(args.Length > 1 ? int.Parse(args[1]) : 5055, args.Length > 2 ? int.Parse(args[2]) : 100);
            Console.WriteLine("server listening on port " + server.Port);
            // Blocks for good, so in server mode the process never reaches Play and runs until it
            // is killed.
            Thread.Sleep(Timeout.Infinite);
        }
        // Any second argument is opened as the script, whatever the first one is; with one
        // argument or none, commands come from standard input.
        Play(args.Length > 1 ? File.OpenText(args[1]) : Console.In);
    }

    static void Play(TextReader input)
    {
        var lines = new BlockingCollection<string>();
        // Lines are read on their own thread, so a ReadLine that waits on the console never stalls
        // the frame loop; CompleteAdding at end of input lets IsCompleted turn true once the last
        // line is taken.
        new Thread(() =>
        {
            for (string line; (line = input.ReadLine()) != null;) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        Scenes.Register();
        Application.LoadLevel(0);
        var clock = Stopwatch.StartNew();
        while (true)
        {
            // At most one command is taken per frame, and none while a wait runs; a "quit" command
            // ends the loop.
            if (Time.time >= waitUntil && lines.TryTake(out string line) && !Command(line)) return;
            // The loop also ends when input is used up and any last wait has passed.
            if (Time.time >= waitUntil && lines.IsCompleted) return;
            Engine.Step();
            // Each frame is due 20 ms after the one before: with frameCount 50 and 900 ms elapsed,
            // ahead is 100 and the loop sleeps 100 ms; when it falls behind, ahead is zero or less
            // and frames run back to back until it catches up.
            int ahead = (int)(Time.frameCount * 20 - clock.ElapsedMilliseconds);
            if (ahead > 0) Thread.Sleep(ahead);
        }
    }

    // One input command; false at quit.
    public static bool Command(string line)
    {
        line = line.Trim();
        // The verb is the first word and rest is what follows, trimmed: "axis Mouse X 0.5" gives
        // "axis" and "Mouse X 0.5".
        string verb = line.Split(' ')[0], rest = line.Substring(verb.Length).Trim();
        switch (verb)
        {
            case "wait": waitUntil = Time.time + float.Parse(rest, CultureInfo.InvariantCulture); break;
            case "axis":
                // An axis name may hold spaces, so only the last space splits it from the value:
                // "Mouse X 0.5" sets "Mouse X" to 0.5.
                int space = rest.LastIndexOf(' ');
                Input.axes[rest.Substring(0, space)] = float.Parse(rest.Substring(space + 1), CultureInfo.InvariantCulture);
                break;
            // A tap also counts as a press, through the goto, so the key stays held until an "up"
            // command.
            case "key": Input.taps.Add(Key(rest)); goto case "down";
            case "down": Input.down.Add(Key(rest)); Input.held.Add(Key(rest)); break;
            case "up": Input.held.Remove(Key(rest)); Input.up.Add(Key(rest)); break;
            // Unescaping lets a script type "\n", which a selected UIInput treats as Enter and
            // submits.
            case "type": Input.inputString = Regex.Unescape(rest); break;
            case "hover": Mouse(rest, "OnMouseEnter"); break;
            // Down and up are both sent in the same command, so a click is completed within one
            // frame.
            case "click": Mouse(rest, "OnMouseDown", "OnMouseUp"); break;
            case "leave": Mouse(rest, "OnMouseExit"); break;
            case "show":
                foreach (string text in GUI.drawn) Console.WriteLine("gui: " + text);
                foreach (TextMesh mesh in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh))) Console.WriteLine("text: " + mesh.text);
                Console.WriteLine($"screen: {Screen.width}x{Screen.height} fullScreen={Screen.fullScreen} lockCursor={Screen.lockCursor}");
                break;
            case "inspect":
                GameObject go = Find(rest);
                Console.WriteLine(rest + " position = " + go.transform.position);
                foreach (var c in go.components) Print(c.GetType().Name + ".", c);
                break;
            case "quit": return false;
        }
        return true;
    }

    // Mouse events reach only an active object.
    static void Mouse(string path, params string[] events)
    {
        GameObject go = Find(path);
        if (!go.activeInHierarchy) return;
        foreach (string e in events) go.SendMessage(e, SendMessageOptions.DontRequireReceiver);
    }

    static KeyCode Key(string name) => Enum.Parse<KeyCode>(name);

    // The object at a path of names from a root, such as JoinedRoom/AK47.
    public static GameObject Find(string path)
    {
        string[] names = path.Split('/');
        // Where several roots share the first name, Last picks the one latest in Engine.roots; if
        // no root matches, Last throws.
        Transform t = Engine.roots.Last(go => go.name == names[0]).transform;
        foreach (string name in names.Skip(1)) t = t.Find(name);
        return t.gameObject;
    }

    static void Print(string prefix, object target)
    {
        foreach (var member in target.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
        {
            // Members declared on Component or UnityEngine.Object are skipped, leaving those of
            // the component's own class and the classes between.
            if (member.DeclaringType == typeof(Component) || member.DeclaringType == typeof(UnityEngine.Object)) continue;
            object value;
            try
            {
                // Only fields and properties without index parameters are read; a getter that
                // throws is skipped.
                if (member is FieldInfo f) value = f.GetValue(target);
                else if (member is PropertyInfo p && p.GetIndexParameters().Length == 0) value = p.GetValue(target);
                else continue;
            }
            catch (TargetInvocationException) { continue; }
            // A value of a type that Serialized accepts is printed member by member under a longer
            // prefix, such as "PlayerController.weapon."; an array prints as "[a, b]".
            if (UnityEngine.Object.Serialized(value?.GetType())) Print(prefix + member.Name + ".", value);
            else Console.WriteLine(prefix + member.Name + " = " + (value is Array a ? "[" + string.Join(", ", a.Cast<object>()) + "]" : value));
        }
    }
}
