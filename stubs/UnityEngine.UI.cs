// Stand-in for Unity's UI package (namespace UnityEngine.UI): the texts, buttons, images and scroll
// view that src/ uses, as plain values.
using System;

namespace UnityEngine.UI {

    public class Text : Behaviour {
        public string text = "";
    }

    public class Button : Behaviour {
        public bool interactable = true;
    }

    public class Image : Behaviour {
        float fill = 1;
        public Sprite sprite;
        public float fillAmount { get => fill; set => fill = Math.Clamp(value, 0f, 1f); }
    }

    public class ScrollRect : Behaviour {
        public Transform content;
    }
}
