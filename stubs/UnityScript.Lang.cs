// Stand-in for UnityScript's runtime library: its Array and the late-bound calls that compiled UnityScript makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityScript.Lang {
    public class Array : List<object> {
        public Array() {
        }

        public Array(IEnumerable items) : base(items.Cast<object>()) {
        }

        public int length => Count;

        public int Push(object item) {
            Add(item);
            return Count;
        }

        public object Pop() {
            object last = this[Count - 1];
            RemoveAt(Count - 1);
            return last;
        }
    }

    public static class UnityRuntimeServices {
        const BindingFlags Member = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DoNotWrapExceptions;

        public static object GetProperty(object target, string name) =>
            target.GetType().InvokeMember(name, Member | BindingFlags.GetProperty | BindingFlags.GetField, null, target, null);

        public static object Invoke(object target, string name, object[] args, Type scriptBaseType) =>
            target is Type type
                ? type.InvokeMember(name, BindingFlags.Public | BindingFlags.Static | BindingFlags.DoNotWrapExceptions | BindingFlags.InvokeMethod, null, null, args)
                : target.GetType().InvokeMember(name, Member | BindingFlags.InvokeMethod, null, target, args);

        public static IEnumerable GetEnumerator(object obj) => (IEnumerable)obj;

        public static Type GetTypeOf(object obj) => obj?.GetType();

        public static void PropagateValueTypeChanges(ValueTypeChange[] changes) {
            foreach (ValueTypeChange change in changes) {
                change.Propagate();
            }
        }

        public abstract class ValueTypeChange {
            public abstract void Propagate();
        }

        // Writes a changed value-type copy back to the member it was read from.
        public class MemberValueTypeChange : ValueTypeChange {
            readonly object target;
            readonly string member;
            readonly object value;

            public MemberValueTypeChange(object target, string member, object value) {
                this.target = target;
                this.member = member;
                this.value = value;
            }

            public override void Propagate() {
                if (value is ValueType) {
                    target.GetType().InvokeMember(member, Member | BindingFlags.SetProperty | BindingFlags.SetField, null, target, new[] {value});
                }
            }
        }
    }
}
