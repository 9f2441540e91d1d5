// Stand-in for Unity's UI components (UnityEngine.UI): plain data that the game scripts set and the host shows.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
        public Color color = Color.white;
        public Font font;
        public int fontSize = 14;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }

    public class Slider : Behaviour
    {
        public float value, maxValue = 1;
    }

    public class Dropdown : Behaviour
    {
        public class OptionData
        {
            public string text;
            public OptionData(string text) => this.text = text;
        }

        int _value;
        public List<OptionData> options = new List<OptionData>();
        /// <summary>Called when the value changes, as the dropdown's On Value Changed event.</summary>
        public Action<int> onValueChanged;
        public int value
        {
            get => _value;
            set { if (_value == value) return; _value = value; onValueChanged?.Invoke(value); }
        }
    }
}
