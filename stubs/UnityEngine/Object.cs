// Stand-in for the Unity engine: Object, MonoBehaviour and GameObject, without scenes or frames.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static Object Instantiate(Object original)
        {
            // MemberwiseClone makes a shallow copy, where Unity's Instantiate duplicates the whole
            // object.
            Object copy = (Object)original.MemberwiseClone();
            copy.name = original.name + "(Clone)";
            return copy;
        }

        // No scene here destroys its objects on load, so there is nothing to keep.
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }

    public class MonoBehaviour : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class GameObject : Object
    {
        private static List<GameObject> all = new List<GameObject>();
        private List<MonoBehaviour> components = new List<MonoBehaviour>();

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
        }

        public T AddComponent<T>() where T : MonoBehaviour
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            Call(component, "Awake", null);
            return component;
        }

        // The engine's part: the newest object of that name.
        public static GameObject Find(string name)
        {
            return all.FindLast(o => o.name == name);
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour component in components.ToArray())
            {
                Call(component, methodName, value);
            }
        }

        private static void Call(MonoBehaviour component, string methodName, object value)
        {
            MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A component without the method is skipped silently, where Unity's SendMessage by
            // default logs an error when nothing receives it.
            if (method != null)
            {
                method.Invoke(component, method.GetParameters().Length == 0 ? null : new object[] { value });
            }
        }
    }
}
