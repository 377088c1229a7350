// Unity engine stand-in: MonoBehaviour, the base of the game's scripts, with coroutines and Invoke.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public bool useGUILayout = true;

        public Coroutine StartCoroutine(IEnumerator routine) {
            return Scheduler.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine) { Scheduler.Stop(routine); }

        public void StopAllCoroutines() { Scheduler.StopAll(this); }

        public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time); }

        public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }
    }
}
