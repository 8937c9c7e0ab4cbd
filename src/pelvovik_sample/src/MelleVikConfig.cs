/*
 * Holds the window settings and maps them to an XML file beside the assembly with XmlSerializer.
 * LoadXML either reads that file into a new instance or, when no file exists, writes one with
 * default values. WriteXML saves the current instance back, and the protected overload does the
 * serialization for both paths.
 */
using System;
using System.Text;
using System.Reflection;

using System.Xml;
using System.Xml.Serialization;
using System.IO;

using UnityEngine;
using UnityInjector;

namespace COM3D2.MelleVik.Plugin
{
    [XmlRoot("MelleVik")]
    public class MelleVikConfig
    {
        // デバグバージョン
        [XmlElement("PluginVersion")]
        public string pszVersion;

        // 起動時にパネルを表示する
        [XmlElement("ShowPanel")]
        public bool flgShowOnStartup;

        [XmlElement("PanelPosition")]
        public string pszPanelPosition;

        [XmlElement("ShowWindowKey")]
        public KeyConfig hKeyShowWindow;

        [XmlElement("GUIScaling")]
        public GUIScaling hGUIScaling;
  
        /// <summary>
        /// XmlSerializer builds instances through this constructor and then sets only the elements
        /// present in the file. These values are therefore the defaults for missing elements and
        /// for a failed load.
        /// </summary>
        public MelleVikConfig()
        {
            pszVersion = "PELVOVIK Sample Ver1.0.0.0";
            flgShowOnStartup = false;
            pszPanelPosition = string.Empty;
            hKeyShowWindow = new KeyConfig(KeyCode.Q, true, true, false);
            hGUIScaling = new GUIScaling();
        }

        // プラグインのあるパスの導出
        public static string GetConfigFilepath()
        {
            string pszPluginConfigDir = "Config";
            string pszPluginConfigFilename = "MelleVik.xml";

            string hAsmLocation = Assembly.GetExecutingAssembly().Location;
            string pszParentDirectory = Path.GetDirectoryName(hAsmLocation);

            // For an assembly in folder P, the result is P, then Config, then MelleVik.xml, joined
            // with the platform's separator.
            return pszParentDirectory + Path.DirectorySeparatorChar + pszPluginConfigDir + Path.DirectorySeparatorChar + pszPluginConfigFilename;
        }

        // 設定ファイルのXMLをロードする
        public static MelleVikConfig LoadXML(string debugpath)
        {
            // プラグインと同ディレクトリからプラグインのコンフィグファイルパスを得る
            string filepath = GetConfigFilepath();
            // A non-empty argument overrides the derived path, while null or empty keeps it.
            if(debugpath != null && debugpath !=  string.Empty)
            {
                filepath = debugpath;
            }

            // Created first so that each failure path below still returns default settings.
            MelleVikConfig config = new MelleVikConfig();
            Encoding enc = new UTF8Encoding(false); // BOM無し

            // 存在しない場合は自動ファイルを作成
            bool flg = File.Exists(filepath);
            if (!flg)
            {
                try
                {
                    string pszDirPath = Path.GetDirectoryName(filepath);

                    Directory.CreateDirectory(pszDirPath);
                    
                    // A missing file is filled with the defaults, so the returned config and the
                    // new file match.
                    config.WriteXML(filepath, enc);
                }
                catch (Exception ex)
                {
                    Debug.Log("[PELVOVIK Sample Plugin]: 初期設定条件ファイルの書き込みに失敗しました\n");
                    Debug.Log(ex.ToString());
                }
            }
            else
            {
                try
                {
                    XmlSerializer hSzer = new XmlSerializer(typeof(MelleVikConfig));
                    FileStream hFileStream = new FileStream(filepath, FileMode.Open);

                    XmlReaderSettings hXRSettings = new XmlReaderSettings();
                    // With no resolver set, external resources referenced by the document are not
                    // fetched while parsing.
                    hXRSettings.XmlResolver = null;
                    XmlReader hXReader = XmlReader.Create(hFileStream, hXRSettings);

                    config = (MelleVikConfig)hSzer.Deserialize(hXReader);

                    hXReader.Close();
                    hFileStream.Close();
                }
                catch (Exception ex)
                {
                    Debug.Log("[PELVOVIK Sample Plugin]: 設定条件ファイルの読込に失敗しました\n");
                    Debug.Log(ex.ToString());
                }
            }

            return config;
        }


        // 設定ファイルをフォルダに配置する
        public void WriteXML()
        {
            Encoding enc = new UTF8Encoding(false); // BOM無し

            // プラグインと同ディレクトリからプラグインのコンフィグファイルパスを得る
            string filepath = GetConfigFilepath();
            try
            {
                string pszDirPath = Path.GetDirectoryName(filepath);

                Directory.CreateDirectory(pszDirPath);

                WriteXML(filepath, enc);
            }
            catch (Exception ex)
            {
                Debug.Log("[PELVOVIK Sample Plugin]: 設定条件ファイルの書込に失敗しました\n");
                Debug.Log(ex.ToString());
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file. The output is indented UTF-8 without a byte
        /// order mark and includes an XML declaration.
        /// </summary>
        protected void WriteXML(string path, Encoding enc)
        {
            XmlSerializer hSzer = new XmlSerializer(typeof(MelleVikConfig));

            FileStream hFileStream = new FileStream(path, FileMode.Create);

            XmlWriterSettings hXmlWriterSettings = new XmlWriterSettings();

            hXmlWriterSettings.Encoding = enc;
            hXmlWriterSettings.Indent = true;
            hXmlWriterSettings.OmitXmlDeclaration = false;

            XmlWriter hXWriter = XmlWriter.Create(hFileStream, hXmlWriterSettings);

            XmlSerializerNamespaces hXSNames = new XmlSerializerNamespaces();
            // Mapping an empty prefix to an empty namespace stops the serializer from adding its
            // default xsi and xsd namespace declarations to the root.
            hXSNames.Add(string.Empty, string.Empty);

            hSzer.Serialize(hXWriter, this, hXSNames);

            hXWriter.Close();
            hFileStream.Close();
        }

    } // Class: MelleVikConfig
} //namespace: COM3D2.MelleVik.Plugin
