/*
 * Lists, writes and reads the save files kept in a Config/MelleVik folder beside the assembly.
 * MakePluginSaveFileList turns the folder's matching files into numbered tokens for MelleVik's
 * list. WritePELVOVIKSaveFile writes the shared store to a new file named from the current time.
 * ReadPELVOVIKSaveFile loads a chosen token's file back into that store.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;

namespace COM3D2.MelleVik.Plugin
{
    public class PluginSaveFilesManager
    {
        public class PluginSaveFileToken
        {
            /// <summary>
            /// Position of this token in the array built by MakePluginSaveFileList, which is also
            /// the index ReadPELVOVIKSaveFile takes.
            /// </summary>
            public int nIndex;
            public string pszFullPath;
            public string pszTitle;
        }

        public readonly String FileExtension = ".MelleVik.xml";

        protected PluginSaveFileToken[] phPELVOVIKSaveFileTokens;
        public PluginSaveFileToken[] PELVOVIKSaveFileTokens
        {
            get { return phPELVOVIKSaveFileTokens; }
            private set { }
        }

        // プラグインの設定ファイルのフルパスを読み出す。
        public string GetSaveDirectoryPath()
        {
            // The folder is created if needed on every call, so callers can list or write without
            // checking for it first.
            string pszDirName = Path.Combine("Config", "MelleVik");

            // プラグインのあるパスの導出
            string hAsmLocation = Assembly.GetExecutingAssembly().Location;
            string pluginDir = Path.GetDirectoryName(hAsmLocation);
            string pszDirPath = pluginDir + Path.DirectorySeparatorChar + pszDirName;

            // ディレクトリの存在を保証する
            Directory.CreateDirectory(pszDirPath);

            return pszDirPath;
        }

        // PELVOVIK保存ファイル一覧を更新する
        public void MakePluginSaveFileList()
        {
            string[] files = Directory.GetFiles(GetSaveDirectoryPath());

            List<PluginSaveFileToken> tokenList = new List<PluginSaveFileToken>();

            int index = 0;
            foreach( string filename in files )
            {
                // Matches when the full path contains the extension anywhere, not only at the end.
                // The index counts matches only, so skipped files leave no gaps.
                bool flg = filename.Contains( FileExtension );
                if( flg )
                {
                    PluginSaveFileToken token = new PluginSaveFileToken();

                    token.nIndex = index++;
                    token.pszFullPath = filename;
                    token.pszTitle = Path.GetFileName( filename );

                    tokenList.Add( token );
                }
            }

            phPELVOVIKSaveFileTokens = tokenList.ToArray();
        }

        // PELVOVIKプラグイン保存ファイルを書き出す
        public void WritePELVOVIKSaveFile()
        {
            DateTime now = DateTime.Now;
            string filename;
            string filepath;

            // The name carries the date and the time to the second, in yyyyMMdd_HHmmss form,
            // followed by the extension.
            filename = String.Format("PELVOVIKSave_{0}_{1}{2}", now.ToString("yyyyMMdd"), now.ToString("HHmmss"), FileExtension);
            filepath = GetSaveDirectoryPath() + Path.DirectorySeparatorChar + filename;

            bool flg = File.Exists(filepath);
            // If that name already exists, as with two saves in the same second, the loop re-reads
            // the clock until the second advances and the name is free. The Time element below
            // uses the final timestamp.
            while (flg)
            {
                now = DateTime.Now;

                filename = String.Format("PELVOVIKSave_{0}_{1}{2}", now.ToString("yyyyMMdd"), now.ToString("HHmmss"), FileExtension);
                filepath = GetSaveDirectoryPath() + Path.DirectorySeparatorChar + filename;

                flg = File.Exists(filepath);
            }

            XDocument xDoc = new XDocument();

            XDeclaration dec = new XDeclaration("1.0", "utf-8", "yes");
            xDoc.Declaration = dec;

            // メイン要素
            XElement xmeinE = new XElement("MelleVik");

            // サブ要素
            XElement xVersionE = new XElement("PluginVersion", "PELVOVIK Sample Ver 1.0.0.0");
            XElement xTimeE = new XElement("Time", now.ToString("yyyy/MM/dd HH:mm:ss"));
            // PluginCount is the number of store entries, which equals the number of Plugin
            // elements appended below.
            XElement xPCE = new XElement("PluginCount", MelleVik.Instance.hPCS.hDicConfigStrage.Count.ToString());

            xmeinE.Add(xVersionE);
            xmeinE.Add(xTimeE);
            xmeinE.Add(xPCE);

            XElement[] elements = MelleVik.Instance.hPCS.GetXElements();

            foreach (XElement element in elements)
            {
                xmeinE.Add(element);
            }

            xDoc.Add(xmeinE);

            // FileMode.Create would overwrite an existing file, but the loop above has already
            // picked a name that did not exist.
            using (FileStream hfs = new FileStream(filepath, FileMode.Create))
            {
                // XmlWriterインスタンス化
                XmlWriterSettings ws = new XmlWriterSettings();
                ws.Encoding = new UTF8Encoding(false); // BOM無し
                ws.Indent = true;   // 省略時はfalse
                ws.OmitXmlDeclaration = false;

                XmlWriter w = XmlWriter.Create(hfs, ws);
                xDoc.Save(w);

                // 後始末
                w.Close();
                hfs.Close();
            }
        }

        // PELVOVIKプラグイン保存ファイルを読み込む
        public void ReadPELVOVIKSaveFile(int index)
        {
            // 読込条件チェック
            if( index < 0 || index >= phPELVOVIKSaveFileTokens.Length )
                return;

            // The token list may be out of date, so a file deleted since the last rebuild makes
            // the read return without touching the store.
            string filepath = phPELVOVIKSaveFileTokens[index].pszFullPath;
            bool flg = File.Exists(filepath);
            if( !flg )
                return;

            Encoding enc = new UTF8Encoding(false); // BOM無し
            string text = File.ReadAllText(filepath, enc);

            // Replaces the store's whole dictionary with the file's entries. A parse failure is
            // logged and leaves the store empty.
            MelleVik.Instance.hPCS.CreateConfigStrage(text);
        }
    } //class: PluginSaveFilesManager
} //namespace: COM3D2.MelleVik.Plugin
