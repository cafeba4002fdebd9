// Stand-in for UnityEngine.MonoBehaviour, coroutines and yield instructions (Unity engine): message methods found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal object wait;
        internal float resumeAt;
        internal int lastFrame = -1;
        internal bool done;

        internal bool Ready
        {
            get
            {
                if (wait is WaitForSeconds) return Time.time >= resumeAt;
                if (wait is Coroutine) return ((Coroutine)wait).done;
                if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
                if (wait is WWW) return ((WWW)wait).isDone;
                return true;
            }
        }

        // Runs the routine up to its next yield.
        internal void Step()
        {
            lastFrame = Time.frameCount;
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogException(e);
                return;
            }
            wait = routine.Current;
            if (wait is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)wait).seconds;
            else if (wait is IEnumerator) wait = owner.StartCoroutine((IEnumerator)wait) ?? (object)Host.finished;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public static void print(object message) => Debug.Log(message);

        Coroutine lastStarted;

        // Runs a message method (an IEnumerator one as a coroutine); false when there is none.
        internal bool Call(string method)
        {
            System.Reflection.MethodInfo m = Host.FindMessage(GetType(), method, false, null);
            if (m == null) return false;
            var r = Host.Invoke(this, m, null) as IEnumerator;
            lastStarted = r != null ? Begin(r, method) : null;
            return true;
        }

        internal override void Activated(bool first)
        {
            if (first) Call("Awake");
            if (hierLive && !destroyed) base.Activated(first);
        }

        internal override void LiveOn()
        {
            base.LiveOn();
            Call("OnEnable");
        }

        internal override void LiveOff()
        {
            base.LiveOff();
            Call("OnDisable");
        }

        internal override void Deactivated()
        {
            base.Deactivated();
            Host.StopCoroutines(this, c => true);
        }

        // An IEnumerator Start runs as a coroutine.
        internal void RunStart()
        {
            started = true;
            Call("Start");
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            if (!Call(methodName)) Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return lastStarted;
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (destroyed || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = this, routine = routine, methodName = methodName };
            Host.coroutines.Add(c);
            c.Step();
            if (c.done) Host.coroutines.Remove(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine) => Host.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(IEnumerator routine) => Host.StopCoroutines(this, c => c.routine == routine);
        public void StopCoroutine(string methodName) => Host.StopCoroutines(this, c => c.methodName == methodName);
        public void StopAllCoroutines() => Host.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Host.invokes.Add(new Host.PendingInvoke { owner = this, method = methodName, due = Time.time + time, repeat = repeatRate });
        }

        public void CancelInvoke() => Host.invokes.RemoveAll(i => ReferenceEquals(i.owner, this));
        public void CancelInvoke(string methodName) => Host.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);
        public bool IsInvoking() => Host.invokes.Exists(i => ReferenceEquals(i.owner, this));
        public bool IsInvoking(string methodName) => Host.invokes.Exists(i => ReferenceEquals(i.owner, this) && i.method == methodName);
    }
}
