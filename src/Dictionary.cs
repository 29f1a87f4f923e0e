/*
 * Declares concrete, non-generic SerializableDictionary subclasses, each marked Serializable, for
 * fixed key and value types. StringColorArrayDictionary also passes ColorArrayStorage as the
 * storage type for its Color[] values.
 */
using UnityEngine;

[System.Serializable]
public class StringStringDictionary : SerializableDictionary<string, string> {}


[System.Serializable]
public class ObjectColorDictionary : SerializableDictionary<Object, Color> {}

[System.Serializable]
public class ColorArrayStorage : SerializableDictionary.Storage<Color[]> {}

[System.Serializable]
public class StringColorArrayDictionary : SerializableDictionary<string, Color[], ColorArrayStorage> {}


[System.Serializable]
public class MyClass
{
    public int i;
    public string str;
}

[System.Serializable]
public class QuaternionMyClassDictionary : SerializableDictionary<Quaternion, MyClass> {}
