/*
 * Lets Unity serialize a dictionary. Before saving it copies every pair into two parallel lists,
 * and after loading it rebuilds the entries from them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Unity 이 직렬화할 수 있는 Dictionary (keys / values 리스트로 저장)
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField] private List<TKey> keys = new List<TKey>();
    [SerializeField] private List<TValue> values = new List<TValue>();

    public void OnBeforeSerialize()
    {
        keys.Clear();
        values.Clear();
        foreach (KeyValuePair<TKey, TValue> pair in this)
        {
            keys.Add(pair.Key);
            values.Add(pair.Value);
        }
    }

    public void OnAfterDeserialize()
    {
        Clear();
        for (int i = 0; i < keys.Count; i++)
        {
            // Pairs match by index. A repeated key keeps the later value, and fewer values than
            // keys throws ArgumentOutOfRangeException.
            this[keys[i]] = values[i];
        }
    }
}
