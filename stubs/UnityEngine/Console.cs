// Stand-in for the screen, the mouse and the keyboard: the program is driven from standard input,
// one command a line (see the README):
//   key NAME                   the key is down during the next frame
//   click OBJECT.Method [arg]  what a Button's OnClick does: call that public method on OBJECT
//   set OBJECT VALUE           type into an InputField, pick a Dropdown index, tick a Toggle, move a Slider
//   show OBJECT                print what the screen shows of it
//   wait SECONDS               read the next command after that many seconds
//   quit                       close the window
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.UI;

namespace UnityEngine.StandIn
{
    /// <summary>Lines of the console, read in the background; null marks the end of input.</summary>
    public static class ConsoleInput
    {
        static readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        static bool ended;

        public static void Open(TextReader input)
        {
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null) lines.Add(line);
                lines.Add(null);
            }) { IsBackground = true };
            reader.Start();
        }

        /// <summary>Adds a line as if typed (tests answer dialogs with it).</summary>
        public static void Type(string line) { lines.Add(line); }

        internal static bool TryRead(out string line) { return lines.TryTake(out line); }

        /// <summary>The next line, waiting for it; null at the end of input.</summary>
        public static string ReadLine()
        {
            if (ended) return null;
            string line = lines.Take();
            ended = line == null;
            return line;
        }
    }

    public static class ConsoleCommands
    {
        internal static float waitUntil;

        public static void Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            try
            {
                switch (words[0])
                {
                    case "": break;
                    case "key": Input.Press(rest); break;
                    case "click": Click(rest); break;
                    case "set": Set(rest); break;
                    case "show": System.Console.Out.WriteLine(Show(rest)); break;
                    case "wait": waitUntil = Engine.RealTime + float.Parse(rest, CultureInfo.InvariantCulture); break;
                    case "quit": Application.Quit(); break;
                    default: System.Console.Out.WriteLine("Unknown command: " + line); break;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
            }
        }

        static GameObject Find(string name)
        {
            GameObject found = Engine.GameObjects.FirstOrDefault(g => g && g.name == name);
            if (found == null) throw new ArgumentException("No object named " + name);
            return found;
        }

        static void Click(string rest)
        {
            string[] parts = rest.Split(new[] { ' ' }, 2);
            int dot = parts[0].LastIndexOf('.');
            string method = parts[0].Substring(dot + 1);
            foreach (Component c in Find(parts[0].Substring(0, dot)).components)
            {
                MethodInfo m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == method && x.GetParameters().Length == (parts.Length > 1 ? 1 : 0));
                if (m == null) continue;
                object[] args = parts.Length > 1 ? new[] { Convert.ChangeType(parts[1], m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) } : null;
                m.Invoke(c, args);
                return;
            }
            throw new ArgumentException("No method " + rest);
        }

        static void Set(string rest)
        {
            string[] parts = rest.Split(new[] { ' ' }, 2);
            string value = parts.Length > 1 ? parts[1] : string.Empty;
            GameObject go = Find(parts[0]);
            if (go.GetComponent<InputField>() is InputField field) field.text = value;
            else if (go.GetComponent<Dropdown>() is Dropdown dropdown) dropdown.value = int.Parse(value);
            else if (go.GetComponent<Toggle>() is Toggle toggle) toggle.isOn = bool.Parse(value);
            else if (go.GetComponent<Slider>() is Slider slider) slider.value = float.Parse(value, CultureInfo.InvariantCulture);
            else throw new ArgumentException(parts[0] + " takes no value");
        }

        /// <summary>What the screen shows of an object: shown or hidden, then its text or value.</summary>
        public static string Show(string name)
        {
            GameObject go = Find(name);
            string shown = name + ": " + (go.activeInHierarchy ? "shown" : "hidden");
            foreach (Component c in go.components)
            {
                switch (c)
                {
                    case Text t: shown += ", text \"" + t.text + "\""; break;
                    case InputField f: shown += ", text \"" + f.text + "\""; break;
                    case Dropdown d: shown += ", value " + d.value + (d.value < d.options.Count ? " \"" + d.options[d.value].text + "\"" : ""); break;
                    case Toggle t: shown += ", " + (t.isOn ? "on" : "off"); break;
                    case Slider s: shown += ", value " + s.value.ToString(CultureInfo.InvariantCulture); break;
                    case Scrollbar s: shown += ", value " + s.value.ToString(CultureInfo.InvariantCulture); break;
                    case RawImage r: shown += r.texture ? ", image " + r.texture.width + "x" + r.texture.height : ", no image"; break;
                }
            }
            return shown;
        }
    }
}
