using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gives every still-empty object field of the scene's components a blank placeholder, as art and
/// plain scene objects would fill them in the editor: a GameObject, a component on a new object
/// (UI controls on a RectTransform with their Image), a material, texture, sprite or clip, a
/// serializable class filled the same way, a list with one such entry. Objects named like panels
/// (…Panel, …PopUp, …Canvas) start inactive, as they do in the scene.
/// </summary>
public static class Placeholders
{
    static Transform root;

    public static void Fill(Component component)
    {
        if (root == null || !root) root = new GameObject("Placeholders").transform;
        FillObject(component, component.GetType(), 0);
    }

    static void FillObject(object target, Type type, int depth)
    {
        if (depth > 3) return;
        for (Type t = type; t != null && t.Assembly == type.Assembly; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                bool serialized = f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
                if (!serialized || f.IsInitOnly || f.GetCustomAttribute<HideInInspector>() != null) continue;
                object value = f.GetValue(target);
                if (value is UnityEngine.Object o ? (bool)o : value != null) continue;
                object made = Make(f.FieldType, f.Name, depth);
                if (made != null) f.SetValue(target, made);
            }
        }
    }

    static object Make(Type type, string name, int depth)
    {
        if (type == typeof(GameObject)) return NewObject(name).gameObject;
        if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
        {
            GameObject go = NewObject(name).gameObject;
            if (typeof(Selectable).IsAssignableFrom(type)) go.AddComponent<Image>();
            if (type == typeof(Transform)) return go.transform;
            Component c = go.AddComponent(type);
            if (c is Dropdown dropdown) for (int i = 0; i < 8; i++) dropdown.options.Add(new Dropdown.OptionData("" + i));
            return c;
        }
        if (type == typeof(Material)) return new Material(Shader.Find(name));
        if (type == typeof(Texture)) return new Texture2D(1, 1) { name = name };
        if (type == typeof(Sprite) || type == typeof(AudioClip)) return ((UnityEngine.Object)Activator.CreateInstance(type)).Named(name);
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            var list = (IList)Activator.CreateInstance(type);
            object item = Make(type.GetGenericArguments()[0], name, depth + 1);
            if (item != null) list.Add(item);
            return list;
        }
        if (type.IsClass && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null && type != typeof(string))
        {
            object instance = Activator.CreateInstance(type);
            FillObject(instance, type, depth + 1);
            return instance;
        }
        return null;
    }

    static Transform NewObject(string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(root);
        if (name.EndsWith("Panel") || name.EndsWith("PopUp") || name.EndsWith("Canvas")) go.SetActive(false);
        return go.transform;
    }

    static UnityEngine.Object Named(this UnityEngine.Object o, string name)
    {
        o.name = name;
        return o;
    }
}
