using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lanreto
{
    /// <summary>
    /// Takes actions from any thread and runs them in order on Unity's main thread, each frame.
    /// </summary>
    public class DDLoom : MonoBehaviour
    {
        private static List<Action> actions = new List<Action>();

        public static void QueueOnMainThread(Action action)
        {
            lock (actions)
            {
                actions.Add(action);
            }
        }

        private void Update()
        {
            List<Action> current;
            lock (actions)
            {
                current = new List<Action>(actions);
                actions.Clear();
            }
            foreach (Action action in current)
            {
                action();
            }
        }
    }
}
