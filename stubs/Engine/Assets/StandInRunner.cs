// The stand-ins' own helper (no Unity counterpart): runs queued callbacks of the outside-asset stand-ins
// (billing answers) later in the frame loop, from one object kept across scene loads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class StandInRunner : MonoBehaviour
    {
        static StandInRunner s_Runner;
        static readonly Queue<Action> s_Queue = new Queue<Action>();

        // Runs `action` in the runner's next Update (the object is made again after EngineLoop.Reset).
        internal static void Post(Action action)
        {
            if (s_Runner == null)
            {
                s_Queue.Clear();
                GameObject go = new GameObject("[StandInRunner]");
                DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<StandInRunner>();
            }
            s_Queue.Enqueue(action);
        }

        void Update()
        {
            int n = s_Queue.Count;
            for (int i = 0; i < n && s_Queue.Count > 0; i++)
            {
                Action a = s_Queue.Dequeue();
                try { a(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
