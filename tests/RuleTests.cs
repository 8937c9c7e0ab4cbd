/*
 * Checks the rules the features rely on, using the same fresh hub and peer from HubTestBase. It
 * mostly calls the hub's parts (hPCS, hPluginManager, hPluginSaveFileManager) and the config
 * classes directly instead of clicking. That way each rule is fed its own edge inputs: duplicates,
 * malformed XML, bad positions, extra modifiers and indexes outside the list.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

namespace COM3D2.MelleVik.Plugin.Tests
{
    // 各機能が頼る規則、分岐、エラー処理
    public class RuleTests : HubTestBase
    {
        [Fact]
        public void ConfigStrageTakesEachPluginOnceAndEmptiesOnMalformedText()
        {
            PluginConfigStrage hPCS = new PluginConfigStrage();
            // Well-formed text returns false, and the second P is dropped, so the first value 1
            // stays.
            Assert.False(hPCS.CreateConfigStrage("<MelleVik><Plugin name='P'><V>1</V></Plugin><Plugin name='P'><V>2</V></Plugin></MelleVik>"));
            Assert.Equal("1", Assert.Single(hPCS.ReadConfig("P")).Value);

            // Truncated text returns true and leaves nothing stored.
            Assert.True(hPCS.CreateConfigStrage("<MelleVik><Plugin name="));
            Assert.Empty(hPCS.hDicConfigStrage);
        }

        [Fact]
        public void ConfigStrageGivesBackWhatWasLastWrittenWrappedInPlugin()
        {
            PluginConfigStrage hPCS = new PluginConfigStrage();
            hPCS.WriteConfig("P", new[] { new XElement("V", "1") });
            // The second write replaces the first, and GetXElements wraps it in a Plugin element
            // named P.
            hPCS.WriteConfig("P", new[] { new XElement("V", "2") });

            XElement xPlugin = Assert.Single(hPCS.GetXElements());
            Assert.Equal("P", xPlugin.Attribute("name").Value);
            Assert.Equal("2", xPlugin.Element("V").Value);
        }

        [Theory]
        [InlineData("100")]
        [InlineData("x,50")]
        [InlineData("100,1000")]
        public void PanelPositionThatIsUnparsableOrOffScreenGives20And20(string pszPosition)
        {
            hHub.hPluginManager.SetInitWndPos(pszPosition);
            Assert.Equal("20,20", hHub.hPluginManager.GetCurrentPanelPos());
        }

        [Fact]
        public void PanelPastTheScaledScreenIsMovedBackTo5()
        {
            hHub.hPluginManager.SetInitWndPos("1000,50");
            // With scale 2, x 1000 lies past the scaled screen width of 1920/2 = 960, so it goes
            // to 5 while y 50 stays.
            Rect rect = hHub.hPluginManager.UpdateCurrentWndSize(2f);
            Assert.Equal(5f, rect.x);
            Assert.Equal(50f, rect.y);
        }

        [Fact]
        public void KeyNeedsItsModifiersOnEitherSideAndNoOther()
        {
            KeyConfig hKey = new KeyConfig(KeyCode.Q, true, false, false);
            // Right Control satisfies the required Ctrl.
            Input.heldKeys.UnionWith(new[] { KeyCode.RightControl, KeyCode.Q });
            Assert.True(hKey.CheckKeyDown());

            Input.heldKeys.Add(KeyCode.RightShift);
            // An extra Shift that the key did not ask for fails the check.
            Assert.False(hKey.CheckKeyDown());
        }

        [Fact]
        public void BrokenConfigFileGivesTheDefaults()
        {
            string pszPath = Path.Combine(pszConfigDir, "Broken.xml");
            File.WriteAllText(pszPath, "<MelleVik><ShowPanel>true</ShowPanel><PanelPosition>");

            // Truncated XML gives the defaults instead of throwing.
            MelleVikConfig hConfig = MelleVikConfig.LoadXML(pszPath);
            Assert.False(hConfig.flgShowOnStartup);
            Assert.Equal(string.Empty, hConfig.pszPanelPosition);
        }

        [Fact]
        public void LoadOfAnIndexOutsideTheListReadsNothing()
        {
            hHub.hPCS.WriteConfig("TestPeer", new[] { new XElement("Value", "A") });
            File.WriteAllText(Path.Combine(pszSaveDir, "PELVOVIKSave_1.MelleVik.xml"), "<MelleVik />");
            hHub.hPluginSaveFileManager.MakePluginSaveFileList();

            // Only index 0 exists, and the one stored TestPeer entry staying in place shows that
            // neither call read the file.
            hHub.hPluginSaveFileManager.ReadPELVOVIKSaveFile(1);
            hHub.hPluginSaveFileManager.ReadPELVOVIKSaveFile(-1);
            Assert.Single(hHub.hPCS.hDicConfigStrage);
        }

        [Fact]
        public void ReadXmlNamingAnotherHubIsNotAnswered()
        {
            hHub.hPCS.WriteConfig("TestPeer", new[] { new XElement("Value", "A") });
            hHub.OnPELVOVIKReadXML(new KeyValuePair<string, string>("TestPeer", "OtherHub"));
            // A name other than this hub's gets no answer.
            Assert.Null(hPeer.pszAnswer);

            hHub.OnPELVOVIKReadXML(new KeyValuePair<string, string>("TestPeer", hHub.Name));
            Assert.Equal("A", hPeer.pszAnswer);
        }
    }
}
