/*
 * Plays the host for every test class. The constructor captures the console, puts the hub and then
 * TestPeer on one GameObject and calls Start, and Dispose undoes the static state that the hub and
 * the stubs share. The helpers write the config and enter the edit scene, hold an exact set of
 * keys for one Update, or click one button through OnGUI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using COM3D2.MelleVik.Plugin;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityInjector;
using UnityInjector.Attributes;
using Xunit;

// テストは静的な状態（MelleVik.Instance、sceneLoaded、キー、ファイル）を共有するので一つずつ走らせる
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace COM3D2.MelleVik.Plugin.Tests
{
    // ホストの役: GameObject にハブと相手プラグインを載せて Start し、コンソールを取り込む
    public abstract class HubTestBase : IDisposable
    {
        /// <summary>
        /// Dispose deletes this whole directory, so each test starts without config or save files.
        /// </summary>
        protected static readonly string pszConfigDir = Path.GetDirectoryName(MelleVikConfig.GetConfigFilepath());
        protected static readonly string pszSaveDir = Path.Combine(pszConfigDir, "MelleVik");

        protected readonly StringWriter hConsole = new StringWriter();
        private readonly TextWriter hOldConsole = Console.Out;
        protected readonly MelleVik hHub;
        protected readonly TestPeer hPeer;

        protected HubTestBase()
        {
            // Redirected before Start so that the handshake's log lands in hConsole.
            Console.SetOut(hConsole);
            GameObject hInjector = new GameObject("UnityInjector");
            hHub = hInjector.AddComponent<MelleVik>();
            hPeer = hInjector.AddComponent<TestPeer>();
            // Start runs after both components exist, so TestPeer is there to answer the init
            // messages.
            hHub.Start();
        }

        // 設定ファイルに ShowPanel true と追加の設定を書いてから編集シーンに入る
        protected void OpenEditScene(string pszSettings)
        {
            // Written before LoadScene so that entering the edit scene reads it.
            File.WriteAllText(MelleVikConfig.GetConfigFilepath(), "<MelleVik><ShowPanel>true</ShowPanel>" + pszSettings + "</MelleVik>");
            SceneManager.LoadScene("SceneEdit");
        }

        protected void Click(string pszButton)
        {
            // The stub clears this only when a button with that text is drawn.
            GUILayout.clickedButton = pszButton;
            hHub.OnGUI();
        }

        protected void Hold(params KeyCode[] keys)
        {
            // Clearing first makes the held keys exactly the given ones, so Hold() with no keys
            // releases them all.
            Input.heldKeys.Clear();
            Input.heldKeys.UnionWith(keys);
            hHub.Update();
        }

        public void Dispose()
        {
            // sceneLoaded is static, so without this the hub would still react to later tests'
            // scene loads.
            SceneManager.sceneLoaded -= hHub.OnChangedSceneLevel;
            Console.SetOut(hOldConsole);
            Input.heldKeys.Clear();
            GUILayout.clickedButton = null;
            Directory.Delete(pszConfigDir, true);
        }
    }

    [PluginName("TestPeer")]
    public class TestPeer : PluginBase
    {
        public string pszValue = "A";
        public string pszAnswer;

        private void Send(string pszMessage, object value) => SendMessage(pszMessage, value, SendMessageOptions.DontRequireReceiver);

        public void OnPELVOVIKNotifyInitStart(KeyValuePair<string, object> arg) => Send("OnPELVOVIKRegisterPlugin", new KeyValuePair<string, object>(Name, null));

        public void OnPELVOVIKRequestSupportedProtocols(KeyValuePair<string, string> arg) =>
            Send("OnPELVOVIKAnswerSupportedProtocols", new KeyValuePair<string, KeyValuePair<bool, string>>(Name, new KeyValuePair<bool, string>(true, "PELVOVIKCore-1")));

        public void OnPELVOVIKSaveAction(KeyValuePair<string, Dictionary<string, XElement[]>> arg) =>
            Send("OnPELVOVIKWriteXML", new KeyValuePair<string, XElement[]>(Name, new[] { new XElement("Value", pszValue) }));

        public void OnPELVOVIKLoadAction(KeyValuePair<string, Dictionary<string, XElement[]>> arg) => Send("OnPELVOVIKReadXML", new KeyValuePair<string, string>(Name, ""));

        /// <summary>
        /// Only the first element is kept, and an empty array would throw here.
        /// </summary>
        public void OnPELVOVIKAnswerReadXML(KeyValuePair<string, XElement[]> arg) => pszAnswer = arg.Value[0].Value;
    }
}
