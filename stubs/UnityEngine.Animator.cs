// Stand-in for the Unity engine's Animator. Nothing is animated: it records the triggers and states
// it is asked for, its speed and enabled state, and stands in for the clips' animation events: a
// scene registers, per trigger, the method the clip calls and when, and the animator sends that
// message to its object after the delay (scaled by its speed). A newer trigger or state replaces
// the clip, so the events the old one had not reached are dropped.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        class Pending
        {
            public Animator animator;
            public float time;
            public string method;
        }

        class ClipEvent
        {
            public string trigger;
            public float delay;
            public string method;
        }

        static List<Pending> pending = new List<Pending>();

        List<ClipEvent> events = new List<ClipEvent>();
        public float speed = 1;
        // Every trigger set and state played, in order, for a test or a try to read.
        [System.NonSerialized] public List<string> history = new List<string>();

        public void AddEvent(string trigger, float delay, string method)
        {
            events.Add(new ClipEvent { trigger = trigger, delay = delay, method = method });
        }

        public void SetTrigger(string name) { Begin(name); }
        public void Play(string stateName) { Begin(stateName); }
        public void StopPlayback() { pending.RemoveAll(p => p.animator == this); }

        void Begin(string name)
        {
            history.Add(name);
            if (!enabled || !gameObject.activeInHierarchy) return;
            pending.RemoveAll(p => p.animator == this);
            foreach (ClipEvent e in events)
                if (e.trigger == name) pending.Add(new Pending { animator = this, time = e.delay, method = e.method });
        }

        internal static void Tick()
        {
            foreach (Pending p in pending.ToArray())
            {
                Animator a = p.animator;
                if (a.destroyed)
                {
                    pending.Remove(p);
                    continue;
                }
                if (!a.enabled || !a.gameObject.activeInHierarchy) continue;
                p.time -= Time.deltaTime * a.speed;
                if (p.time > 0) continue;
                pending.Remove(p);
                a.gameObject.SendMessage(p.method);
            }
        }

        internal static void Clear() { pending.Clear(); }
    }
}
