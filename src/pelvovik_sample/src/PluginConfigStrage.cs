/*
 * Keeps an in-memory map from a plugin name to that plugin's XML elements. It is filled from a
 * save file's text or by single writes, and turned back into Plugin elements for saving.
 * CreateConfigStrage reads the root's Plugin children that carry a name attribute, and
 * GetXElements produces that same shape, so a written file reads back into the same keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.IO;

using UnityEngine;
using UnityInjector;

namespace COM3D2.MelleVik.Plugin
{
    // XMLファイルから、XML要素を読込、保持、返却するロジック
    // プラグイン毎に一意なXMLファイルを作成し、プラグインからは、プラグイン用のXMLファイルを書込み、保管してもらう。
    public class PluginConfigStrage
    {
        public Dictionary<string, XElement[]> hDicConfigStrage;

        public PluginConfigStrage()
        {
            hDicConfigStrage = new Dictionary<string, XElement[]>();
        }

        /// <summary>
        /// Returns false after a successful parse and true when an exception was caught and logged.
        /// </summary>
        public bool CreateConfigStrage(string text)
        {
            bool flgResult = false;

            try
            {
                // The dictionary is replaced before parsing, so a failed read keeps none of the
                // previous entries.
                hDicConfigStrage = new Dictionary<string, XElement[]>();

                XmlReaderSettings hXRSettings = new XmlReaderSettings();
                hXRSettings.XmlResolver = null;

                XDocument xDoc;
                using (XmlReader hXReader = XmlReader.Create(new StringReader(text), hXRSettings))
                {
                    xDoc = XDocument.Load(hXReader);
                }

                // プラグイン分ループ
                IEnumerable<XElement> pluginElements = xDoc.Root.Elements("Plugin");
                foreach (XElement pluginElement in pluginElements)
                {
                    XAttribute hXA = pluginElement.Attribute("name");
                    // Plugin elements without a name attribute are skipped, and a repeated name
                    // keeps only its first element. For example, with two Plugin elements named A,
                    // the second is ignored.
                    if (hXA != null && !hDicConfigStrage.ContainsKey(hXA.Value))
                    {
                        String pluginName = hXA.Value;

                        // プラグイン配下のXML要素を丸ごと配列化し、返却用に保持
                        IEnumerable<XElement> elements = pluginElement.Elements();
                        hDicConfigStrage.Add(pluginName, elements.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.Log("[PELVOVIK]: ファイルの読込に失敗しました。");
                Debug.Log(ex.ToString());

                flgResult = true;
            }

            return flgResult;
        }


        /// <summary>
        /// Returns null when no entry exists for the name.
        /// </summary>
        public XElement[] ReadConfig(string pluginName)
        {
            bool flg = hDicConfigStrage.ContainsKey(pluginName);
            if (flg)
            {
                return hDicConfigStrage[pluginName];
            }


            return null;
        }

        public void WriteConfig(string pluginName, XElement[] elements)
        {
            bool flg = hDicConfigStrage.ContainsKey(pluginName);
            if (flg)
            {
                hDicConfigStrage[pluginName] = elements;
                return;
            }

            hDicConfigStrage.Add(pluginName, elements);
        }

        public XElement[] GetXElements()
        {
            List<XElement> elements = new List<XElement>();

            // プラグイン分ループ
            foreach (KeyValuePair<string, XElement[]> hPair in hDicConfigStrage)
            {
                // Each entry becomes a Plugin element whose name attribute is the key and whose
                // children are the stored elements. This is the format CreateConfigStrage reads.
                XElement element = new XElement("Plugin");
                XAttribute name = new XAttribute("name", hPair.Key);
                element.Add(name);

                // 保存対象XMLのループ
                foreach (XElement srcElement in hPair.Value)
                {
                   element.Add(srcElement);
                }

                elements.Add(element);
            }

            return elements.ToArray();
        }

    } //class: PluginConfigStrage
} //namespace: COM3D2.MelleVik.Plugin
