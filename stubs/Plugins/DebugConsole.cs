// Stand-in for the debug console plugin (Opencoding): [CommandHandler] methods registered per object, run by typed command lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Opencoding.CommandHandlerSystem
{
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandHandlerAttribute : Attribute
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

    public static class CommandHandlers
    {
        internal class Handler
        {
            public string Name;
            public object Target;
            public MethodInfo Method;
        }

        static readonly List<Handler> handlers = new List<Handler>();

        // Registers the object's [CommandHandler] methods of any visibility (a Type: its static ones).
        public static void RegisterCommandHandlers(object target)
        {
            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly | (target is Type ? BindingFlags.Static : BindingFlags.Instance);
            for (Type t = target as Type ?? target.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(flags))
                {
                    CommandHandlerAttribute attribute = method.GetCustomAttribute<CommandHandlerAttribute>();
                    if (attribute == null) continue;
                    string name = string.IsNullOrEmpty(attribute.Name) ? method.Name : attribute.Name;
                    handlers.RemoveAll(h => h.Target == target && h.Name == name);
                    handlers.Add(new Handler { Name = name, Target = target, Method = method });
                }
            }
        }

        public static void UnregisterCommandHandlers(object target) { handlers.RemoveAll(h => h.Target == target); }

        // The latest registered handler of that name (case-insensitive) whose object still lives.
        internal static Handler Find(string name)
        {
            handlers.RemoveAll(h => h.Target is UnityEngine.Object && (UnityEngine.Object)h.Target == null);
            return handlers.FindLast(h => string.Equals(h.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}

namespace Opencoding.Console
{
    using Opencoding.CommandHandlerSystem;

    public static class DebugConsole
    {
        // Runs "NAME [ARG ...]" as typed in the console; false when unknown, badly typed or failing.
        public static bool RunCommand(string line)
        {
            string[] parts = (line ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return false;
            Debug.Log("> " + string.Join(" ", parts));
            CommandHandlers.Handler handler = CommandHandlers.Find(parts[0]);
            if (handler == null)
            {
                Debug.LogWarning("Console: unknown command '" + parts[0] + "'");
                return false;
            }
            try
            {
                ParameterInfo[] parameters = handler.Method.GetParameters();
                object[] args = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++)
                {
                    Type type = parameters[i].ParameterType;
                    if (i + 1 >= parts.Length) args[i] = parameters[i].HasDefaultValue ? parameters[i].DefaultValue : throw new ArgumentException("missing " + parameters[i].Name);
                    else args[i] = type.IsEnum ? Enum.Parse(type, parts[i + 1], true) : Convert.ChangeType(parts[i + 1], type, CultureInfo.InvariantCulture);
                }
                object result = handler.Method.Invoke(handler.Method.IsStatic ? null : handler.Target, args);
                if (result != null) Debug.Log(result);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("Console: " + parts[0] + " failed: " + (e.InnerException ?? e).Message);
                return false;
            }
        }
    }
}
