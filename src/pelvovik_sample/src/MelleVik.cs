/*
 * Hosts a plugin window in the maid edit scene that saves and restores other components' settings
 * as XML. Awake builds the managers and hooks scene loads, so entering the edit scene starts the
 * panel through PluginManager and leaving it closes the panel. Start creates the shared
 * PluginConfigStrage store and broadcasts start-up messages with Unity's SendMessage to components
 * on the same GameObject. Saving first broadcasts a save request, which receivers can answer
 * through OnPELVOVIKWriteXML, and then writes the store to a file. Loading fills the store from a
 * chosen file and broadcasts a load request, which receivers can answer through OnPELVOVIKReadXML.
 */
using System;
using System.Collections.Generic;

using System.Xml.Linq;
using System.Xml.Serialization;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityInjector;
using UnityInjector.Attributes;

namespace COM3D2.MelleVik.Plugin
{
    [PluginFilter("COM3D2x64"), PluginName("COM3D2.MelleVik.Plugin"), PluginVersion("1.0.0.0")]
    public class MelleVik : PluginBase
    {
        protected readonly string[] ppszPELVOVIKProtocols = { "PELVOVIKCore-1", };

        /// <summary>
        /// Set in Awake. PluginManager and PluginSaveFilesManager reach the config, the file list
        /// and the store through it, so they depend on Awake having run.
        /// </summary>
        public static MelleVik Instance;

        // 動作Mode
        public enum ESceneMode
        {
            other = 0,
            Studio,     // Studio Scene
            Edit,       // Maid Edit Scene
        }
        /// <summary>
        /// Decides whether Update polls the toggle key, since any mode other than other does.
        /// OnChangedSceneLevel switches this between Edit and other.
        /// </summary>
        public ESceneMode flgSceneMode;

        /// <summary>
        /// Scroll position of the save-file list. It is kept across frames because
        /// GUILayout.BeginScrollView returns the updated value on each OnGUI pass.
        /// </summary>
        public Vector2 hLoadFileScroll;
        /// <summary>
        /// Position in PELVOVIKSaveFileTokens of the file picked in the list. It starts at 0 and is
        /// not reset when the list is rebuilt, so both DrawUI and ReadPELVOVIKSaveFile bounds-check
        /// it.
        /// </summary>
        public int nCurrentSelectedReadFileIndex;

        // 各種マネージャー
        public PluginManager hPluginManager;
        public MelleVikConfig hPluginConfig;
        public PluginSaveFilesManager hPluginSaveFileManager;
        public PluginConfigStrage hPCS;


        // 初回のみ起動
        public void Awake()
        {
            // Keeps this component alive across scene loads, so the sceneLoaded subscription and
            // the stored settings persist between scenes.
            DontDestroyOnLoad(this);

            Instance = this;

            // コールバック登録
            SceneManager.sceneLoaded += OnChangedSceneLevel;

            // 各種初期化
            flgSceneMode = ESceneMode.other;
            hLoadFileScroll = new Vector2();
            nCurrentSelectedReadFileIndex = 0;
            hPluginManager = new PluginManager();
            // Holds defaults only at this point. PluginManager.StartPanel replaces it with the
            // file contents when the edit scene starts.
            hPluginConfig = new MelleVikConfig();
            hPluginSaveFileManager = new PluginSaveFilesManager();
            hPluginSaveFileManager.MakePluginSaveFileList();

        }

        // マルチプライ後、最初のフレームで実行
        public void Start()
        {
            // Created here rather than in Awake. The save, load and XML message handlers all
            // dereference hPCS, so they rely on Start having run.
            hPCS = new PluginConfigStrage();

            // 他プラグインにPELVOVIK起動通知
            PELVOVIKSendNotifyInitStart();

            // 他プラグインにPELVOVIK対応プロトコルの通知を依頼
            PELVOVIKSendRequestSupportedProtcols();
        }


        // --------------------------------
        // 各種コールバック
        // --------------------------------
        // 0.1g New! イベント起動時実行処理
        public void OnChangedSceneLevel(Scene scene, LoadSceneMode SceneMode)
        {
            // The panel starts only on the transition into Edit. Reloading the edit scene while
            // already in Edit therefore neither reloads the config nor resets the window.
            if( scene.name == "SceneEdit" )
            {
                if( flgSceneMode != ESceneMode.Edit )
                {
                    hPluginManager.StartPanel();
                }
                flgSceneMode = ESceneMode.Edit;
                return;
            }

            // Any other scene closes the panel when coming from Edit. Closing also writes the
            // current window position to the config file.
            if (flgSceneMode == ESceneMode.Edit)
            {
                hPluginManager.ClosePanel();
            }
            flgSceneMode = ESceneMode.other;
        }


        // 毎フレーム動作
        public void Update()
        {
            // Key polling runs every frame outside other mode. The latch in OnKeyDownEvent keeps
            // one press from flipping the window on several frames.
            if (flgSceneMode != ESceneMode.other )
            {
                hPluginManager.OnKeyDownEvent();
            }
        }

        public void OnGUI()
        {
            // Nothing is drawn while the window is hidden, so DrawUI and the size check run only
            // for a visible window.
            if (!hPluginManager.ShowWnd)
                return;

            // フォントサイズを設定
            Matrix4x4 backupMat = GUI.matrix;

            // GUI.matrix is scaled equally in x and y, so with dGUIScale 1.5 the 400-wide window
            // draws 600 pixels wide. The matrix is restored at the end so other GUI code is not
            // scaled.
            if( hPluginConfig.hGUIScaling.flgEnableGUIScaling )
            {
                float fGUIScale = hPluginConfig.hGUIScaling.dGUIScale;
                GUI.matrix = Matrix4x4.Scale(new Vector3(fGUIScale, fGUIScale, 1f));
            }

            // ウィンドウ表示情報の更新
            Rect rect;
            // The same scale is passed in so the position check compares scaled coordinates
            // against the screen size.
            if (hPluginConfig.hGUIScaling.flgEnableGUIScaling)
                rect = hPluginManager.UpdateCurrentWndSize(hPluginConfig.hGUIScaling.dGUIScale);
            else
                rect = hPluginManager.UpdateCurrentWndSize(1.0f);

            // メインウィンドウの生成
            hPluginManager.RectPanel = GUI.Window(hPluginManager.PanelID, rect, DrawUI, hPluginManager.PanelTitle, hPluginManager.hStyleWindow);

            // GUIScaleを元に戻す
            if( hPluginConfig.hGUIScaling.flgEnableGUIScaling )
            {
                GUI.matrix = backupMat;
            }
        }

        /// <summary>
        /// Window body called by GUI.Window. It draws the close, save and load rows, the selected
        /// file name and a scrollable file list, then ends with DragWindow so the rectangle
        /// returned to OnGUI follows drags.
        /// </summary>
        public void DrawUI(int id)
        {
            // X Button部分
            GUILayout.BeginHorizontal();
            GUILayout.Space( 8.0f );
            GUILayout.FlexibleSpace();
            if( GUILayout.Button("×", hPluginManager.hStyleStdButton, GUILayout.Width(20)) )
            {
                hPluginManager.ClosePanel();
            }
            GUILayout.EndHorizontal();

            // 設定ファイル出力行
            GUILayout.BeginHorizontal();
            GUILayout.Label("設定条件を保存");
            GUILayout.FlexibleSpace();

            // The order matters here. The save broadcast runs first so receivers can store their
            // elements in hPCS, the file is then written from hPCS, and the list is rebuilt so the
            // new file shows up.
            if (GUILayout.Button("保存", hPluginManager.hStyleStdButton, GUILayout.Width(35)))
            {
                PELVOVIKSendSavePluginConfigs();
                hPluginSaveFileManager.WritePELVOVIKSaveFile();
                hPluginSaveFileManager.MakePluginSaveFileList();
            }
            GUILayout.Space(8.0f);
            GUILayout.EndHorizontal();

            // 設定ファイル読み込み行
            GUILayout.BeginHorizontal();
            GUILayout.Label("読込設定条件ファイルを選択して読込");
            GUILayout.FlexibleSpace();

            if (GUILayout.Button("読込", hPluginManager.hStyleStdButton, GUILayout.Width(35)))
            {
                // Reading replaces the store's dictionary, so the load broadcast that follows
                // hands receivers the file's contents. An out-of-range index or a missing file
                // leaves the store unchanged.
                hPluginSaveFileManager.ReadPELVOVIKSaveFile(nCurrentSelectedReadFileIndex);
            
                PELVOVIKSendLoadPluginConfigs();
            }
            GUILayout.Space(8.0f);
            GUILayout.EndHorizontal();


            GUILayout.BeginHorizontal();
            string pszSelectFile = "（ファイルが選択されていません）";
            // The index is checked because the list can shrink after a rebuild. An empty folder
            // shows the placeholder text.
            if( nCurrentSelectedReadFileIndex >= 0 && nCurrentSelectedReadFileIndex < hPluginSaveFileManager.PELVOVIKSaveFileTokens.Length ) {
                pszSelectFile = hPluginSaveFileManager.PELVOVIKSaveFileTokens[nCurrentSelectedReadFileIndex].pszTitle;
            }
            GUILayout.Label(pszSelectFile);
            GUILayout.EndHorizontal();

            // 1ラインスペース
            GUILayout.Space(3.0f);

            // 設定ファイル読み込みのファイル一覧を描く。
            int nWidth = (int)(hPluginManager.hRectPanel.width * 0.9);
            // Each list item is at most 36 pixels high (18 doubled) and 90 percent of the panel
            // width, which is 360 for the 400-wide panel.
            int nHeight = 18;
            nHeight = nHeight * 2;

            hLoadFileScroll = GUILayout.BeginScrollView(hLoadFileScroll);

            foreach (var hSaveFileToken in hPluginSaveFileManager.PELVOVIKSaveFileTokens)
            {
                GUIStyle style;
                // nIndex equals the token's array position, so comparing it with the selected
                // index highlights the same entry that ReadPELVOVIKSaveFile will read.
                if (hSaveFileToken.nIndex == nCurrentSelectedReadFileIndex)
                    style = hPluginManager.hStyleSelectionListItemSelected;
                else
                    style = hPluginManager.hStyleSelectionListItemNormal;

                if (GUILayout.Button(hSaveFileToken.pszTitle, style, GUILayout.Width(nWidth), GUILayout.MaxHeight(nHeight)))
                {
                    nCurrentSelectedReadFileIndex = hSaveFileToken.nIndex;
                }
            }
            GUILayout.EndScrollView();

            // With no rectangle given, the whole window area acts as the drag handle. It is called
            // after all the controls.
            GUI.DragWindow();
        }

        //--------------------------------------
        // PELVOVIK関連のメッセージ
        //--------------------------------------
        public void PELVOVIKSendNotifyInitStart()
        {
            Debug.LogWarning("[PELVOVIK]: Send PELVOVIK Notify Init Start.");
            // The sender name is the key and the value is null. With DontRequireReceiver, a
            // component without a matching handler is not an error.
            KeyValuePair<string, object> message = new KeyValuePair<string, object>(Name, null);
            this.SendMessage("OnPELVOVIKNotifyInitStart", message, options: SendMessageOptions.DontRequireReceiver);
        }

        public void PELVOVIKSendRequestSupportedProtcols()
        {
            Debug.LogWarning("[PELVOVIK]: Send PELVOVIK Request Supported Protocols.");
            KeyValuePair<string, string> message = new KeyValuePair<string, string>(Name, String.Empty);
            this.SendMessage("OnPELVOVIKRequestSupportedProtocols", message, options: SendMessageOptions.DontRequireReceiver);
        }

        public void PELVOVIKSendSavePluginConfigs()
        {
            Debug.LogWarning("[PELVOVIK]: Send PELVOVIK Save Action.");
            // The store's dictionary object itself is passed rather than a copy, so receivers see
            // the live entries.
            KeyValuePair<string, Dictionary<string, XElement[]>> message = new KeyValuePair<string, Dictionary<string, XElement[]>>(Name, hPCS.hDicConfigStrage);
            this.SendMessage("OnPELVOVIKSaveAction", message, options: SendMessageOptions.DontRequireReceiver);
        }

        public void PELVOVIKSendLoadPluginConfigs()
        {
            Debug.LogWarning("[PELVOVIK]: Send PELVOVIK Load Action.");
            KeyValuePair<string, Dictionary<string, XElement[]>> message = new KeyValuePair<string, Dictionary<string, XElement[]>>(Name, hPCS.hDicConfigStrage);
            this.SendMessage("OnPELVOVIKLoadAction", message, options: SendMessageOptions.DontRequireReceiver);
        }


        /// <summary>
        /// Handles registration messages from other components by logging the sender name only.
        /// </summary>
        public void OnPELVOVIKRegisterPlugin(KeyValuePair<string, System.Object> arg)
        {
            Debug.Log(String.Format("[PELVOVIK]: Plugin - {0}", arg.Key));
        }

        public void OnPELVOVIKAnswerSupportedProtocols(KeyValuePair<string, KeyValuePair<bool, string>> arg)
        {
            Debug.Log(String.Format("[PELVOVIK]:Protocols/{0}:{1}:{2}", arg.Key, arg.Value.Key, arg.Value.Value));
        }


        /// <summary>
        /// Stores or replaces the elements under the sender's key. These are the elements
        /// WritePELVOVIKSaveFile later writes out.
        /// </summary>
        public void OnPELVOVIKWriteXML(KeyValuePair<string, XElement[]> arg)
        {
            Debug.Log(String.Format("[PELVOVIK]:Recv.XML/{0}", arg.Key));

            hPCS.WriteConfig(arg.Key, arg.Value);
        }

        public void OnPELVOVIKReadXML(KeyValuePair<string, string> arg)
        {
            // An empty target means any store answers. A non-empty target other than this plugin's
            // Name is ignored, so only the addressed store replies.
            if (arg.Value != String.Empty && arg.Value != Name)
                return;

            Debug.Log(String.Format("[PELVOVIK]:Send.XML/{0}", arg.Key));

            // This is null when the store has no entry for the requested key, and the reply is
            // sent anyway.
            XElement[] elements = hPCS.ReadConfig(arg.Key);

            KeyValuePair<string, XElement[]> message = new KeyValuePair<string, XElement[]>(Name, elements);
            this.SendMessage("OnPELVOVIKAnswerReadXML", message, options: SendMessageOptions.DontRequireReceiver);
        }
    } //class: MelleVik
} //namespace: COM3D2.MelleVik.Plugin
