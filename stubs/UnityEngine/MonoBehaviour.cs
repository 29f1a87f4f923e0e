// Stand-in for UnityEngine.Behaviour and MonoBehaviour: the lifecycle methods are found by name
// as Unity does, coroutines run by name (with an argument) or by enumerator, Invoke and CancelInvoke by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabled_ = true;
        public bool enabled
        {
            get { return enabled_; }
            set { if (enabled_ == value) return; enabled_ = value; Engine.UpdateActivation(gameObject); }
        }

        internal override void CopyEngineState(Component src, Dictionary<Object, Object> map) { enabled_ = ((Behaviour)src).enabled_; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnableCalled, started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name); return null; }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Engine.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }

        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.PendingInvoke { target = this, method = methodName, at = Time.time + time }); }

        public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(i => ReferenceEquals(i.target, this) && i.method == methodName); }
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object waitingOn;
    }

    public class YieldInstruction { }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
