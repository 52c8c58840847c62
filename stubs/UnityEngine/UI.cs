// Stand-in for the Unity engine's UI packages: UnityEngine.UI (Image, Text), UnityEngine.Events
// (UnityEvent with persistent calls) and TMPro (TextMeshProUGUI, TextMeshPro). They keep what is set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;

        public void SetNativeSize()
        {
            if (sprite != null && transform is RectTransform rect)
                rect.sizeDelta = new(sprite.rect.width, sprite.rect.height);
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}

namespace UnityEngine.Events
{
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public string stringArgument;
        public int intArgument;
        public bool useIntArgument;
    }

    /// <summary>Calls its persistent calls (public methods of their targets, as set in a scene), then its runtime listeners.</summary>
    [Serializable]
    public class UnityEvent
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new();
        [NonSerialized] private Action listeners;

        public void AddListener(Action call) => listeners += call;
        public void RemoveListener(Action call) => listeners -= call;

        public void Invoke()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToList())
            {
                if (call.target == null)
                    continue;
                MethodInfo method = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                    .FirstOrDefault(m => m.Name == call.methodName && m.GetParameters().Length <= 1);
                if (method == null)
                {
                    Debug.LogError($"Method {call.methodName} not found on {call.target.GetType().Name}");
                    continue;
                }
                // Unity matches a persistent call's method by its argument type and also supports
                // float, bool and object arguments. This stub takes the first public method with
                // that name and at most one parameter, and passes only the int or string argument.
                object[] args = method.GetParameters().Length == 0 ? null
                    : new object[] { call.useIntArgument ? call.intArgument : call.stringArgument };
                method.Invoke(call.target, args);
            }
            listeners?.Invoke();
        }
    }
}
