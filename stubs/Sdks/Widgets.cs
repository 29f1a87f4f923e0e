// Plain stand-ins with the members the scripts call: Nice Vibrations (a device's haptics; it
// counts the impacts asked for), Exploder (a mesh explosion renderer; it counts explosions),
// TextMesh Pro's text, the ColorPicker widget and SerializableDictionary.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MoreMountains.NiceVibrations
{
    public class NiceVibrationsDemoManager : MonoBehaviour
    {
        public int lightImpacts, mediumImpacts;
        public void TriggerLightImpact() { lightImpacts++; }
        public void TriggerMediumImpact() { mediumImpacts++; }
    }
}

namespace Exploder
{
    public class ExploderObject : MonoBehaviour
    {
        public int explosions;
        public void ExplodeRadius() { explosions++; }
    }
}

namespace Exploder.Utils
{
    public class ExploderSingleton : MonoBehaviour
    {
        public static ExploderObject ExploderInstance;
        void Awake() { ExploderInstance = GetComponent<ExploderObject>(); }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic
    {
        public string text = "";
    }
}

public class ColorPicker : MonoBehaviour
{
    public Color CurrentColor = Color.white;
}

public class SerializableDictionary
{
    public class Storage<T>
    {
        public T data;
    }
}

public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue> { }
public class SerializableDictionary<TKey, TValue, TValueStorage> : Dictionary<TKey, TValue> { }
