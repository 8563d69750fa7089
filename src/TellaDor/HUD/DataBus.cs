/*
 * A keyed store with two subscriber lists per key. Write decides whether the value changed before
 * overwriting it, stores the new entry, calls the change subscribers only when it changed and the
 * write subscribers every time, in that order. Values are compared with object.Equals.
 */
using System;
using System.Collections.Generic;

namespace TellaDor.HUD
{
    /// <summary>
    /// Holds the last value written under each key and tells the subscribers of that key: those of
    /// SubscribeOnChangeValue when the written value differs from the one held, those of
    /// SubscribeOnWriteValue on every write.
    /// </summary>
    public class DataBus
    {
        private readonly Dictionary<DataBusKey, DataBusObject> _values = new Dictionary<DataBusKey, DataBusObject>();

        private readonly Dictionary<DataBusKey, Action<DataBusObject>> _onChange = new Dictionary<DataBusKey, Action<DataBusObject>>();

        private readonly Dictionary<DataBusKey, Action<DataBusObject>> _onWrite = new Dictionary<DataBusKey, Action<DataBusObject>>();

        public void Write(DataBusKey id, object value)
        {
            // A first write always counts as a change. Example: writing 5 then 5 calls on-change
            // once and on-write twice, as boxed ints compare by value; 5 then 5.0f counts as a
            // change because int and float differ.
            bool changed = !_values.TryGetValue(id, out DataBusObject old) || !Equals(old.Value, value);
            DataBusObject obj = new DataBusObject(id, value);
            // Stored before any callback runs, so a callback that calls TryRead sees the new
            // value.
            _values[id] = obj;

            if (changed && _onChange.TryGetValue(id, out Action<DataBusObject> onChange))
            {
                // The null check covers a key whose subscribers were all removed, which leaves
                // null stored for it.
                onChange?.Invoke(obj);
            }
            if (_onWrite.TryGetValue(id, out Action<DataBusObject> onWrite))
            {
                onWrite?.Invoke(obj);
            }
        }

        public bool TryRead(DataBusKey id, out DataBusObject obj)
        {
            return _values.TryGetValue(id, out obj);
        }

        public void SubscribeOnChangeValue(DataBusKey id, Action<DataBusObject> callback)
        {
            _onChange.TryGetValue(id, out Action<DataBusObject> callbacks);
            // A missing key yields null, and null plus the callback is the callback itself; adding
            // the same callback twice makes it run twice.
            _onChange[id] = callbacks + callback;
        }

        public void UnsubscribeOnChangeValue(DataBusKey id, Action<DataBusObject> callback)
        {
            _onChange.TryGetValue(id, out Action<DataBusObject> callbacks);
            // Removes one occurrence, the last added; removing the only one, or unsubscribing from
            // an unknown key, stores null.
            _onChange[id] = callbacks - callback;
        }

        public void SubscribeOnWriteValue(DataBusKey id, Action<DataBusObject> callback)
        {
            _onWrite.TryGetValue(id, out Action<DataBusObject> callbacks);
            _onWrite[id] = callbacks + callback;
        }

        public void UnsubscribeOnWriteValue(DataBusKey id, Action<DataBusObject> callback)
        {
            _onWrite.TryGetValue(id, out Action<DataBusObject> callbacks);
            _onWrite[id] = callbacks - callback;
        }
    }
}
