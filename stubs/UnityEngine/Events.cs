// Stand-in for the Unity engine: events that UI controls raise. A copied event calls the copies
// of the objects that the original's listeners call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected List<Delegate> calls = new List<Delegate>();

        /// <summary>
        /// Copies the listeners added with AddListener, retargeted to the copied objects; Unity's
        /// Instantiate keeps only listeners set in the editor, not those added at run time.
        /// </summary>
        internal UnityEventBase Copy(Dictionary<Object, Object> map)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.calls = calls.Select(d => CopyCall(d, map)).ToList();
            return copy;
        }

        private static Delegate CopyCall(Delegate call, Dictionary<Object, Object> map)
        {
            object target = call.Target;
            if (target is null) return call;
            if (target is Object o) target = Object.CopyValue(o, map);
            else
            {
                target = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null);
                foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(target, Object.CopyValue(f.GetValue(target), map));
            }
            return Delegate.CreateDelegate(call.GetType(), target, call.Method);
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => calls.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => calls.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray()) call(arg0);
        }
    }
}
