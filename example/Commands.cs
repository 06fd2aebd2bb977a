// The host's commands: taps on a component's public method, frames, the texts on screen and
// values read by name. Program reads them from standard input; the tests call them directly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
    public const float FrameTime = 0.02f;
    const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;

    static readonly Dictionary<string, Type> types = typeof(MenuController).Assembly.GetTypes()
        .Concat(typeof(GameObject).Assembly.GetTypes()).Where(t => t.IsPublic)
        .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());

    /// <summary>Registers the scenes, loads the menu and runs its first frame.</summary>
    public static void Start()
    {
        Scenes.Register();
        Host.LoadScene("menu");
        Host.Step(FrameTime);
    }

    public static string Execute(string line)
    {
        string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return "";
        switch (words[0])
        {
            case "wait":
                Host.Run(float.Parse(words[1], CultureInfo.InvariantCulture), FrameTime);
                return "";
            case "show":
                return Show();
            case "focus":
                Host.Focus(false);
                Host.Step(FrameTime);
                return "";
            case "get":
                return Format(Resolve(words[1], words[2])) + "\n";
        }
        object target = Target(words[0], out Type type) ?? throw new ArgumentException("no live " + words[0]);
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .First(m => m.Name == words[1] && m.GetParameters().Length == words.Length - 2);
        // As in Unity, a button that is greyed out or hidden takes no tap.
        if (Scenes.buttons.TryGetValue(type.Name + "." + method.Name, out string field)
            && type.GetField(field).GetValue(target) is Button button && !(button.interactable && button.gameObject.activeInHierarchy))
            return field + " takes no tap: it is greyed out or hidden\n";
        object[] args = method.GetParameters()
            .Select((p, i) => Convert.ChangeType(words[i + 2], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        method.Invoke(target, args);
        Host.Step(FrameTime);
        return "";
    }

    /// <summary>Every active text: its object's name and the part of its text that is shown.</summary>
    public static string Show()
    {
        var output = new StringBuilder();
        foreach (TMP_Text text in Host.Objects<TMP_Text>().Where(t => t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text)))
        {
            string shown = text.text;
            if (text.maxVisibleCharacters < text.textInfo.characterCount)
                shown = new string(Regex.Replace(shown, "<[^>]*>", "").Take(text.maxVisibleCharacters).ToArray());
            output.AppendLine(text.name + ": " + shown);
        }
        return output.ToString();
    }

    /// <summary>The n-th live instance ("Name#n", from 0) of a component, or null for a static class.</summary>
    public static object Target(string name, out Type type)
    {
        string[] parts = name.Split('#');
        type = types[parts[0]];
        if (!typeof(Component).IsAssignableFrom(type))
            return null;
        Type componentType = type;
        return Host.Objects<Component>().Where(c => componentType.IsInstanceOfType(c)).ElementAtOrDefault(parts.Length > 1 ? int.Parse(parts[1]) : 0)
            ?? throw new ArgumentException("no live " + name);
    }

    /// <summary>A value by a path of fields and properties, e.g. "transform.position".</summary>
    public static object Resolve(string name, string path)
    {
        object value = Target(name, out Type type);
        foreach (string member in path.Split('.'))
        {
            Type current = value?.GetType() ?? type;
            FieldInfo field = current.GetField(member, Members);
            value = field != null ? field.GetValue(value) : current.GetProperty(member, Members).GetValue(value);
        }
        return value;
    }

    static string Format(object value) =>
        value is Array array ? string.Join(", ", array.Cast<object>().Select(Format)) :
        value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value?.ToString() ?? "null";
}
