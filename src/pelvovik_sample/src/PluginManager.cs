/*
 * Owns the window state: its visibility, its rectangle and the GUI styles MelleVik draws with.
 * StartPanel loads the config when the edit scene starts, OnKeyDownEvent toggles visibility, and
 * ClosePanel writes visibility and position back through MelleVik.Instance. Positions persist as
 * an x,y string. GetCurrentPanelPos produces that string and GetInitWndRect parses it, falling
 * back to 20,20 when it is missing, malformed or would push the panel past the screen edge.
 */
using System;

using System.Xml.Serialization;

using UnityEngine;
using UnityInjector;

namespace COM3D2.MelleVik.Plugin
{
    public class PluginManager
    {
        /// <summary>
        /// Fixed window ID passed to GUI.Window. It has to differ from the IDs of other windows
        /// drawn in the same frame.
        /// </summary>
        protected const int nPanelID = 821;
        public int PanelID
        {
            get { return nPanelID; }
            private set { }
        }
        
        protected readonly string pszPanelTitle = "PELVOVIK Sample Plugin";
        public string PanelTitle
        {
            get { return pszPanelTitle; }
            private set { }
        }

        public int nWndBaseFontSize = 14;
        protected const int nPanelWidth = 400;
        protected const int nPanelBaseHeight = 600;
        /// <summary>
        /// Updated each frame from GUI.Window's return value, so drags move it.
        /// UpdateCurrentWndSize resets its size to 400 by 600.
        /// </summary>
        public Rect hRectPanel;
        public Rect RectPanel
        {
            get { return hRectPanel; }
            set { hRectPanel = value; }
        }

        protected bool flgShowWnd;
        public bool ShowWnd
        {
            get { return flgShowWnd; }
            private set { }
        }
        /// <summary>
        /// Edge latch for the toggle key. It is set on frames where the key check is false and
        /// cleared after a toggle, so one press flips visibility once.
        /// </summary>
        protected bool flgNonLockShowWnd;

        public int nLabelFontSize = 14;
        public int nEditerFontSize = 12;


        public GUIStyle hStyleWindow;       // ウィンドウ
        public GUIStyle hStyleStdButton;    // 通常のボタン
        public GUIStyle hStyleLeftLabel;    // ラベル（左詰め）
        public GUIStyle hStyleRightLabel;   // ラベル（右詰め）

        public GUIStyle hStyleSelectionListItemNormal;      // セレクションリストの項目
        public GUIStyle hStyleSelectionListItemSelected;    // セレクションリストの項目（選択中）


        /// <summary>
        /// The constructor starts the window hidden at 20,20. The empty string splits into a single
        /// element, so GetInitWndRect uses its default.
        /// </summary>
        public PluginManager()
        {
            // GUIスタイルの初期化
            InitGUIStyles();

            // ウィンドウ表示情報の更新
            hRectPanel = GetInitWndRect(string.Empty);

            // 画面非表示
            flgShowWnd = false;
            flgNonLockShowWnd = false;
        }

        // 指定シーンが開始した
        public void StartPanel()
        {
            // 設定ファイルを読み込む
            MelleVik.Instance.hPluginConfig = MelleVikConfig.LoadXML(string.Empty);

            // The config was reloaded from file just above, so its stored position and show flag
            // apply here. An unparseable or off-screen position falls back to 20,20.
            SetInitWndPos(MelleVik.Instance.hPluginConfig.pszPanelPosition);

            // 設定に従って表示状態を決める
            flgShowWnd = MelleVik.Instance.hPluginConfig.flgShowOnStartup;

            // Refreshes the file list so that files added since the previous scene appear.
            MelleVik.Instance.hPluginSaveFileManager.MakePluginSaveFileList();
        }

        // パネルを開く
        public void OpenPanel()
        {
            // 画面表示
            flgShowWnd = true;

            MelleVik.Instance.hPluginSaveFileManager.MakePluginSaveFileList();
        }

        // パネルを閉じる
        public void ClosePanel()
        {
            // 画面非表示
            flgShowWnd = false;
            // 次回起動時は非表示にするよう書き換える
            MelleVik.Instance.hPluginConfig.flgShowOnStartup = false;
            //その時のパネル位置を保存する
            MelleVik.Instance.hPluginConfig.pszPanelPosition = GetCurrentPanelPos();
            // 設定を保存する
            MelleVik.Instance.hPluginConfig.WriteXML();
        }


        /// <summary>
        /// Called each frame outside other mode. A toggle happens only when the key check passes
        /// and the latch is armed. If the check passes on ten frames in a row, only the first
        /// toggles, and a frame where it fails re-arms the latch.
        /// </summary>
        public void OnKeyDownEvent()
        {
            //キー入力で 表示/非表示 を切り替えます
            if (MelleVik.Instance.hPluginConfig.hKeyShowWindow.CheckKeyDown())
            {
                if (flgNonLockShowWnd)
                {
                    // GUI 表示/非表示を切り替え
                    flgShowWnd = !flgShowWnd;

                    // 　表示OFF時にユーザが設定する項目　
                    if (!flgShowWnd)
                    {
                        // パネルを閉じた場合の設定項目
                        ClosePanel();
                    }
                    else
                    {
                        // Opening by key rebuilds the file list. Closing goes through ClosePanel,
                        // which saves the position and clears the show-on-start flag.
                        MelleVik.Instance.hPluginSaveFileManager.MakePluginSaveFileList();
                    }

                    flgNonLockShowWnd = false;
                }
            }
            else
            {
                flgNonLockShowWnd = true;
            }

        }

        // ウィンドウ高さを導出
        protected int GetPanelHeight()
        {
            // Fixed at 600. Both the size update and the initial rectangle use this value, so a
            // change here affects both.
            return PluginManager.nPanelBaseHeight;
        }


        // 現在表示すべきウィンドウサイズを計算し返却する
        public Rect UpdateCurrentWndSize(float dGUIScale)
        {
            // The same 0.95 factor applies to both axes. On a 1920x1080 screen with scale 2, an x
            // of 1000 becomes 2000, which is above the 1824 limit, so x resets to 5. The y check
            // works the same way against 1026.
            float width_coefficient = 0.95f;
            float max_x = Screen.width * width_coefficient;
            float max_y = Screen.height * width_coefficient;

            float panel_x = hRectPanel.x * dGUIScale;
            float panel_y = hRectPanel.y * dGUIScale;

            if (panel_x > max_x)
                hRectPanel.x = 5f;

            if (panel_y > max_y)
                hRectPanel.y = 5f;

            // Width and height are forced back to 400 by 600 on every call, so only the position
            // carries over from drags.
            hRectPanel = new Rect(hRectPanel.x, hRectPanel.y, PluginManager.nPanelWidth, GetPanelHeight());

            return hRectPanel;
        }

        // 初期化ウィンドウの座標を指定座標に設定する
        // 引数にnullを設定したとき、デフォルト値を設定する
        public void SetInitWndPos(string pszWndPos)
        {
            hRectPanel = GetInitWndRect(pszWndPos);
        }

        public string GetCurrentPanelPos()
        {
            // G9 keeps enough digits for a float to parse back to the same value. For example,
            // 123.5 and 40 give 123.5,40.
            return hRectPanel.x.ToString("G9") + "," + hRectPanel.y.ToString("G9");
        }


        // 初期化用のウィンドウ座標を取得する
        protected Rect GetInitWndRect(string pszInitWndPos)
        {
            int height = GetPanelHeight();     // ウィンドウ表示すべき高さ

            float x = 20f;
            float y = 20f;

            // Null and malformed input both keep the 20,20 default. An empty string splits into
            // one element and fails the length check.
            if (pszInitWndPos != null)
            {
                // , カンマで表示座標を分割する
                string[] pszVecElems = pszInitWndPos.Trim().Split(',');

                if (pszVecElems.Length >= 2)
                {
                    // 座標を入れる
                    float fx = 0f;
                    float fy = 0f;

                    // トリム
                    var pszX = pszVecElems[0].Trim();
                    var pszY = pszVecElems[1].Trim();

                    var flg1 = Single.TryParse(pszX, out fx);
                    var flg2 = Single.TryParse(pszY, out fy);

                    // 取得に成功していたら
                    if (flg1)
                    {
                        if (flg2)
                        {
                            // 表示座標が範囲外だったらデフォルト値に設定する
                            flg1 = (int)(fx + 0.5) + PluginManager.nPanelWidth < Screen.width;
                            flg2 = (int)(fy + 0.5) + height < Screen.height;

                            if (flg1)
                            {
                                if (flg2)
                                {
                                    x = fx;
                                    y = fy;
                                }
                            }
                        }
                    }
                }
            }

            return new Rect(x, y, PluginManager.nPanelWidth, height);
        }

        // GUIスタイルを初期化する
        protected void InitGUIStyles()
        {
            // ウィンドウ
            hStyleWindow = new GUIStyle(GUI.skin.box)
            {
                fontSize = this.nWndBaseFontSize,
                alignment = TextAnchor.UpperCenter,
            };

            // 通常のボタン
            hStyleStdButton = new GUIStyle(GUI.skin.button)
            {
                fontSize = nEditerFontSize,
                alignment = TextAnchor.MiddleCenter,
            };

            // ラベル（左寄せ）
            hStyleLeftLabel = new GUIStyle(GUI.skin.label)
            {
                fontSize = nLabelFontSize,
                alignment = TextAnchor.MiddleLeft,
            };

            // ラベル（右寄せ）
            hStyleRightLabel = new GUIStyle(GUI.skin.label)
            {
                fontSize = nLabelFontSize,
                alignment = TextAnchor.MiddleRight,
            };

            // 選択リストの項目（未選択）
            hStyleSelectionListItemNormal = new GUIStyle(GUI.skin.button)
            {
                fontSize = nLabelFontSize,
                alignment = TextAnchor.MiddleLeft,
            };
            // Both list styles derive from the button skin and differ only in their normal text
            // color, white versus green, so the selected save file stands out. Hover text is
            // yellow for both.
            hStyleSelectionListItemNormal.normal.textColor = Color.white;
            hStyleSelectionListItemNormal.hover.textColor = Color.yellow;

            // 選択リストの項目（選択中）
            hStyleSelectionListItemSelected = new GUIStyle(GUI.skin.button)
            {
                fontSize = nLabelFontSize,
                alignment = TextAnchor.MiddleLeft,
            };
            hStyleSelectionListItemSelected.normal.textColor = Color.green;
            hStyleSelectionListItemSelected.hover.textColor = Color.yellow;
        }
    } // Class PluginManager
} // namespace
