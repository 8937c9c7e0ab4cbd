/*
 * Holds two settings objects whose public fields map to XML elements: a hotkey binding and a GUI
 * scale. KeyConfig compares Unity's polled key state against one main key plus Ctrl, Shift and Alt
 * states that are each either required or forbidden. GUIScaling only carries an on/off flag and a
 * scale factor with defaults.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace COM3D2.MelleVik.Plugin
{
    public class KeyConfig
    {
        [XmlElement("Code")]
        public KeyCode flgKeyCode;

        [XmlElement("Ctrl")]
        public bool flgEnableCtrl;

        [XmlElement("Shift")]
        public bool flgEnableShift;

        [XmlElement("Alt")]
        public bool flgEnableAlt;

        /// <summary>
        /// Defaults bind Ctrl+Shift+Q, with Alt required to be up.
        /// </summary>
        public KeyConfig()
        {
            this.flgKeyCode = KeyCode.Q;
            this.flgEnableCtrl = true;
            this.flgEnableShift = true;
            this.flgEnableAlt = false;
        }

        public KeyConfig(KeyCode code, bool ctrl, bool shift, bool alt)
        {
            this.flgKeyCode = code;
            this.flgEnableCtrl = ctrl;
            this.flgEnableShift = shift;
            this.flgEnableAlt = alt;
        }

        public bool CheckKeyDown()
        {
            // Input.GetKey stays true on every frame the key is held, so this reports a held state
            // rather than a single press.
            return Input.GetKey(flgKeyCode) && CheckBindingKeyState();
        }

        protected bool CheckBindingKeyState()
        {
            // Each modifier flag is strict: when set, either the left or right key must be held;
            // when clear, both must be up, so Ctrl+Shift+Alt+Q fails the default binding.
            bool ctrl =
                flgEnableCtrl ? Input.GetKey(KeyCode.RightControl) || Input.GetKey(KeyCode.LeftControl)
                              : (!Input.GetKey(KeyCode.RightControl) && !Input.GetKey(KeyCode.LeftControl));
            bool shift =
                flgEnableShift ? Input.GetKey(KeyCode.RightShift) || Input.GetKey(KeyCode.LeftShift)
                              : (!Input.GetKey(KeyCode.RightShift) && !Input.GetKey(KeyCode.LeftShift));
            bool alt =
                flgEnableAlt ? Input.GetKey(KeyCode.RightAlt) || Input.GetKey(KeyCode.LeftAlt)
                              : (!Input.GetKey(KeyCode.RightAlt) && !Input.GetKey(KeyCode.LeftAlt));

            return ctrl && shift && alt;
        }
    }

    public class GUIScaling
    {
        [XmlElement("Enabled")]
        public bool flgEnableGUIScaling;

        [XmlElement("Scale")]
        public float dGUIScale;

        /// <summary>
        /// Defaults leave scaling off, with a factor of 2.
        /// </summary>
        public GUIScaling()
        {
            this.flgEnableGUIScaling = false;
            this.dGUIScale = 2.0f;
        }
    }
}
