// Stand-in for the analytics service, not a real one: each event is recorded and printed.
using System.Collections.Generic;
using UnityEngine;

namespace Analytics
{
    public static class Events
    {
        public static readonly List<string> sent = new List<string>();

        public static void Send(string name)
        {
            sent.Add(name);
            Debug.Log("event: " + name);
        }
    }
}
