// Stand-in for UnityEngine.UI: text, image, button and slider components; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Material material;
    }

    public class Slider : Behaviour
    {
        /// <summary>
        /// This value is not clamped here; Unity's Slider clamps value to its minimum and maximum.
        /// </summary>
        public float value;
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void RemoveListener(Action call) => listeners.Remove(call);
            public void Invoke() { foreach (Action call in listeners.ToArray()) call(); }
        }

        public bool interactable = true;
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }
}
