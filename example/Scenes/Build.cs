// What the editor's scene and asset files hold, made in code for the example and the tests:
// objects with their components and inspector values, prefab assets, ScriptableObject assets, blank art.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Build
{
    // A scene's objects are made under an inactive root and woken together, as Unity loads a scene.
    public static GameObject Scene(string _name)
    {
        GameObject root = new GameObject(_name);
        root.SetActive(false);
        return root;
    }

    public static GameObject Object(string _name, GameObject _parent, Vector3 _position = default)
    {
        GameObject go = new GameObject(_name);
        if (_parent != null)
        {
            go.transform.SetParent(_parent.transform, false);
        }
        go.transform.localPosition = _position;
        return go;
    }

    // Adds a component and sets its serialized fields by name: ("m_field", value, "m_other", value...).
    public static T Add<T>(GameObject _go, params object[] _fields) where T : Component
    {
        T component = _go.GetComponent<T>() ?? _go.AddComponent<T>();
        return Set(component, _fields);
    }

    public static T Set<T>(T _target, params object[] _fields) where T : Object
    {
        for (int i = 0; i < _fields.Length; i += 2)
        {
            Host.Set(_target, (string)_fields[i], _fields[i + 1]);
        }
        return _target;
    }

    public static T Asset<T>(string _name, params object[] _fields) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = _name;
        return Set(asset, _fields);
    }

    // A prefab is built inactive (no messages) and then made an asset outside the scene.
    public static GameObject PrefabRoot(string _name)
    {
        GameObject go = new GameObject(_name);
        go.SetActive(false);
        return go;
    }

    public static GameObject Prefab(GameObject _root)
    {
        return Host.MakePrefab(_root);
    }

    public static SO_SoundEffect Sound(string _name)
    {
        AudioClip clip = AudioClip.Create(_name, 22050, 1, 44100, false);
        return Asset<SO_SoundEffect>(_name, "m_clips", new[] { clip });
    }

    // Missing art: a blank placeholder.
    public static Sprite Sprite(string _name)
    {
        Sprite sprite = new Sprite();
        sprite.name = _name;
        return sprite;
    }

    public static int Layer(string _name)
    {
        return LayerMask.NameToLayer(_name);
    }

    public static LayerMask Mask(params string[] _names)
    {
        return LayerMask.GetMask(_names);
    }
}
