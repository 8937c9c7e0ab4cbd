// The start: plays the host, UnityInjector inside COM3D2x64, through the stand-ins under stubs/.
// As the loader it puts the hub and one PELVOVIK peer on a GameObject; as the engine and the player
// it runs the frames and clicks the buttons. The stand-ins print the logs and the window as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using COM3D2.MelleVik.Plugin;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityInjector;
using UnityInjector.Attributes;

// ローダーとして
GameObject hInjector = new GameObject("UnityInjector");
// The hub is added before the peer, so SendMessage reaches the hub first, and each component's
// Awake runs as it is added.
MelleVik hHub = hInjector.AddComponent<MelleVik>();
SamplePeer hPeer = hInjector.AddComponent<SamplePeer>();

// エンジンとプレイヤーとして
hHub.Start();
SceneManager.LoadScene("SceneEdit");
// No keys held, then Ctrl+Shift+Q held, then released: the key counts as one press, and it shows
// the window.
hHub.Update();
Input.heldKeys.UnionWith(new[] { KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Q });
hHub.Update();
Input.heldKeys.Clear();
hHub.Update();
hHub.OnGUI();

Click("保存");
// Only one save exists here, so this is its title; the later click selects it again.
string pszFirstFile = hHub.hPluginSaveFileManager.PELVOVIKSaveFileTokens.Max(hToken => hToken.pszTitle);
hPeer.pszValue = "second";
Click("保存");
// Selects the first save, which holds "first", so loading gives that value back rather than
// "second".
Click(pszFirstFile);
Click("読込");
Click("×");
SceneManager.LoadScene("SceneTitle");
Console.WriteLine("Config: " + Path.GetDirectoryName(MelleVikConfig.GetConfigFilepath()));

void Click(string pszButton)
{
    Console.WriteLine("-- click " + pszButton);
    GUILayout.clickedButton = pszButton;
    hHub.OnGUI();
}

// PELVOVIK に対応した相手プラグイン
[PluginFilter("COM3D2x64"), PluginName("COM3D2.SamplePeer.Plugin"), PluginVersion("1.0.0.0")]
public class SamplePeer : PluginBase
{
    public string pszValue = "first";

    public void OnPELVOVIKNotifyInitStart(KeyValuePair<string, object> arg)
    {
        // Registers under the PluginName title; the argument is not read.
        SendMessage("OnPELVOVIKRegisterPlugin", new KeyValuePair<string, object>(Name, null), SendMessageOptions.DontRequireReceiver);
    }

    public void OnPELVOVIKRequestSupportedProtocols(KeyValuePair<string, string> arg)
    {
        KeyValuePair<bool, string> answer = new KeyValuePair<bool, string>(true, "PELVOVIKCore-1");
        SendMessage("OnPELVOVIKAnswerSupportedProtocols", new KeyValuePair<string, KeyValuePair<bool, string>>(Name, answer), SendMessageOptions.DontRequireReceiver);
    }

    public void OnPELVOVIKSaveAction(KeyValuePair<string, Dictionary<string, XElement[]>> arg)
    {
        XElement[] elements = { new XElement("Value", pszValue) };
        SendMessage("OnPELVOVIKWriteXML", new KeyValuePair<string, XElement[]>(Name, elements), SendMessageOptions.DontRequireReceiver);
    }

    public void OnPELVOVIKLoadAction(KeyValuePair<string, Dictionary<string, XElement[]>> arg)
    {
        // Leaves the hub name empty; RuleTests show that naming another hub gets no answer.
        SendMessage("OnPELVOVIKReadXML", new KeyValuePair<string, string>(Name, String.Empty), SendMessageOptions.DontRequireReceiver);
    }

    public void OnPELVOVIKAnswerReadXML(KeyValuePair<string, XElement[]> arg)
    {
        // Takes the first element only; an empty array throws here.
        pszValue = arg.Value[0].Value;
        Console.WriteLine("[SamplePeer]: {0} gave back Value = {1}", arg.Key, pszValue);
    }
}
