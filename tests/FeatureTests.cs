/*
 * Drives the hub end to end as the host would. Each test begins with the fresh, already Started
 * GameObject from HubTestBase, then loads scenes, holds keys with Hold and clicks buttons with
 * Click. It then checks the captured console text, the config XML and the files in pszSaveDir.
 * Save and load reach TestPeer only through SendMessage on the shared GameObject.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace COM3D2.MelleVik.Plugin.Tests
{
    // ハブの各機能を、ホストと同じ手順で動かす
    public class FeatureTests : HubTestBase
    {
        /// <summary>
        /// The handshake already ran in the base constructor's Start while the console was
        /// captured, so its log can be read straight away.
        /// </summary>
        [Fact]
        public void StartHandshakeLogsThePeersAnswers()
        {
            string pszLog = hConsole.ToString();
            Assert.Contains("[PELVOVIK]: Plugin - TestPeer", pszLog);
            Assert.Contains("[PELVOVIK]:Protocols/TestPeer:True:PELVOVIKCore-1", pszLog);
        }

        [Fact]
        public void EditSceneReadsTheConfigAndLeavingItWritesThePanelState()
        {
            string pszConfig = MelleVikConfig.GetConfigFilepath();
            SceneManager.LoadScene("SceneEdit");
            // With no config file beforehand, entering the edit scene leaves one whose show-window
            // key is Q, and the window stays hidden.
            Assert.Equal("Q", XElement.Load(pszConfig).Element("ShowWindowKey").Element("Code").Value);
            Assert.False(hHub.hPluginManager.ShowWnd);
            SceneManager.LoadScene("SceneTitle");

            OpenEditScene("<PanelPosition>100,50</PanelPosition>");
            hHub.OnGUI();
            Assert.Contains("== PELVOVIK Sample Plugin == at 100,50 ", hConsole.ToString());

            SceneManager.LoadScene("SceneTitle");
            XElement xConfig = XElement.Load(pszConfig);
            // Leaving writes ShowPanel false although the file asked for true, and keeps the
            // position.
            Assert.Equal("false", xConfig.Element("ShowPanel").Value);
            Assert.Equal("100,50", xConfig.Element("PanelPosition").Value);
        }

        [Fact]
        public void ShowWindowKeyTogglesOncePerPressAndHidingWritesTheConfig()
        {
            string pszConfig = MelleVikConfig.GetConfigFilepath();
            SceneManager.LoadScene("SceneEdit");
            // Releasing everything first makes the next Hold a new press.
            Hold();
            Hold(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Q);
            // The key is still held on a second Update, so the window is not toggled back.
            Hold(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Q);
            Assert.True(hHub.hPluginManager.ShowWnd);

            Hold();
            // Deleting the config lets the check below show that hiding writes it again.
            File.Delete(pszConfig);
            Hold(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Q);
            Assert.False(hHub.hPluginManager.ShowWnd);
            Assert.True(File.Exists(pszConfig));

            Hold();
            // An Alt that was not asked for stops the combination from matching.
            Hold(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.LeftAlt, KeyCode.Q);
            Assert.False(hHub.hPluginManager.ShowWnd);

            // Since the Alt combination never matched, dropping Alt counts as a fresh press.
            Hold(KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Q);
            Assert.True(hHub.hPluginManager.ShowWnd);
            Click("×");
            Assert.False(hHub.hPluginManager.ShowWnd);
        }

        [Fact]
        public void WindowIsDrawnOnlyWhenShownAndScaledOnlyWhileDrawn()
        {
            hConsole.GetStringBuilder().Clear();
            hHub.OnGUI();
            Assert.Equal("", hConsole.ToString());

            File.WriteAllText(Path.Combine(pszSaveDir, "PELVOVIKSave_1.MelleVik.xml"), "<MelleVik />");
            OpenEditScene("<GUIScaling><Enabled>true</Enabled><Scale>2</Scale></GUIScaling>");
            hHub.OnGUI();
            string pszDrawn = hConsole.ToString();
            // Scale 2 comes from the config, and 20,20 is the position used when the config sets
            // none.
            Assert.Contains("== PELVOVIK Sample Plugin == at 20,20 size 400x600 scale 2", pszDrawn);
            Assert.Contains("  設定条件を保存\n  [保存]\n  読込設定条件ファイルを選択して読込\n  [読込]\n  PELVOVIKSave_1.MelleVik.xml\n", pszDrawn);
            Assert.Contains("  [PELVOVIKSave_1.MelleVik.xml] color 0,1,0", pszDrawn);
            // The matrix is back at scale 1 once OnGUI returns.
            Assert.Equal(1f, GUI.matrix.m00);
        }

        [Fact]
        public void SaveWritesThePeersElementsAndListsTheFile()
        {
            OpenEditScene("");
            Click("保存");

            string pszFile = Assert.Single(Directory.GetFiles(pszSaveDir));
            // PluginCount counts the one peer that wrote.
            Assert.Matches(@"PELVOVIKSave_\d{8}_\d{6}\.MelleVik\.xml$", pszFile);
            XElement xSave = XElement.Load(pszFile);
            Assert.Equal("1", xSave.Element("PluginCount").Value);
            XElement xPlugin = xSave.Elements("Plugin").Single(x => x.Attribute("name").Value == "TestPeer");
            Assert.Equal("A", xPlugin.Element("Value").Value);
            Assert.Contains("[" + Path.GetFileName(pszFile) + "]", hConsole.ToString());
        }

        [Fact]
        public void LoadHandsThePeerTheChosenFilesElements()
        {
            OpenEditScene("");
            Click("保存");
            string pszFirst = Path.GetFileName(Directory.GetFiles(pszSaveDir).Single());
            hPeer.pszValue = "B";
            Click("保存");

            Click(pszFirst);
            Click("読込");
            // The peer receives A from the first file, not B from the second.
            Assert.Equal("A", hPeer.pszAnswer);
        }
    }
}
