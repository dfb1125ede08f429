/*
 * Extends Dictionary so its indexer returns a settable default, rather than throwing, for a
 * missing key or a stored null. Serialization only forwards to the base, so a deserialized
 * instance starts with default(TValue) as its default.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace BridaRex.Utils
{
    [Serializable]
    public class DictionaryEx<TKey, TValue> : Dictionary<TKey, TValue>
    {
        private TValue defaultValue = default(TValue);

        public DictionaryEx()
        {
        }

        public DictionaryEx(SerializationInfo info, StreamingContext context) :
            base(info, context)
        { }

        public DictionaryEx(IDictionary<TKey, TValue> dictionary) : base(dictionary)
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public void SetDefaultValue(TValue value)
        {
            defaultValue = value;
        }

        /// <summary>
        /// Hides rather than overrides the base indexer, so access through a Dictionary or
        /// IDictionary reference still throws on a missing key.
        /// </summary>
        public new TValue this[TKey key]
        {
            get
            {
                TValue value = defaultValue;
                if(!TryGetValue(key, out value) || value == null)
                    value = defaultValue;
                return value;
            }
            set
            {
                base[key] = value;
            }
        }
    }    
}
