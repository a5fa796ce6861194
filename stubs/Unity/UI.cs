// Stand-in for Unity's UI (UnityEngine.UI), TextMesh Pro and the event system: a text that changes
// while shown is written to the console, which is the screen here.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform => GetComponent<RectTransform>();
    }

    public class Text : Graphic
    {
        [SerializeField] string shown = "";

        public string text
        {
            get => shown;
            set
            {
                if (value != shown && gameObject.activeInHierarchy)
                    Console.WriteLine("[" + name + "] " + value);
                shown = value;
            }
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
        public ColorBlock colors;
        public Image image;

        public static Selectable current { get; private set; }

        public void Select() => current = this;
    }

    public class Button : Selectable
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>
        /// Calls set up in the scene, kept by Instantiate: a target object, its method's name and an
        /// optional object argument.
        /// </summary>
        [Serializable]
        public class ButtonClickedEvent
        {
            [Serializable]
            public class PersistentCall
            {
                public Object target;
                public string methodName;
                public Object argument;
            }

            public List<PersistentCall> calls = new List<PersistentCall>();

            public void AddPersistentListener(Object target, string methodName, Object argument = null)
            {
                calls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });
            }

            public void Invoke()
            {
                // Only the stored persistent calls run here, found by public method name through
                // reflection; Unity's event also runs listeners added at run time.
                foreach (var call in calls.ToArray())
                {
                    MethodInfo method = call.target.GetType().GetMethod(call.methodName);
                    method.Invoke(call.target, method.GetParameters().Length == 0 ? null : new object[] { call.argument });
                }
            }
        }
    }

    public class Slider : Selectable
    {
        public float maxValue = 1;
        public float value;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour { }
}

namespace UnityEngine.Profiling
{
    public static class Profiler { }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Text { }

    public abstract class TMP_InputValidator
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
