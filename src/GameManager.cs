/*
 * Runs the whole game flow from one scene-resident singleton: it loads saved progress and sound
 * settings, switches title, stage-select, stage, clear and game-over panels, and loads each stage
 * additively as the scene whose build index equals the stage number. During a stage, gimmick
 * objects call back into it for movement, item pickup, dialogs and story talk. Shared flags such
 * as movingFlag, dialogFlag and nearFlag act as locks that later taps check before doing anything.
 * Progress lives in clearNum, the highest unlocked stage (1 to 13), which drives the plates, the
 * select-screen shadows and the ending button. Hints are unlocked by a rewarded video callback.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class GameManager : SingletonMonoBehaviourFast<GameManager> {
    //広告（収益化）
    [SerializeField]
    string URL_ANDROID; //Googleplay URL
    [SerializeField]
    string URL_IOS; //App Store URL
    [SerializeField]
    AdfurikunMovieRewardUtility movie;
    [SerializeField]
    ZucksAdNetworkInterstitial interAd_Android;
    [SerializeField]
    ZucksAdNetworkInterstitial interAd_IOS;
    [SerializeField]
    ZucksAdNetworkBanner banner;

    public enum PlayAudio
    {
        Title,
        Stage,
        StageLast,
        Result,
        GameOver,
        Op,
        Ed,
        StageSelect,
        stop,
    }

    public bool bgmFlag = true, seFlag = true; //BGM再生・SE再生
    [SerializeField]
    public PlayAudio playAudio;
    [SerializeField]
    AudioSource audioBGM;
    [SerializeField]
    AudioSource audioSE;
    [SerializeField]
    AudioClip[] clipBGM;
    [SerializeField]
    AudioClip tanaSE; //時計SE
    [SerializeField]
    AudioClip answerSE; //正解SE
    [SerializeField]
    AudioClip noiseSE; //選択SE
    [SerializeField]
    AudioClip tvNoiseSE; //テレビSE
    [SerializeField]
    AudioClip clearSE; //クリアSE
    [SerializeField]
    AudioClip doorOpenSE; //ドア開閉SE
    [SerializeField]
    AudioClip doorSE; //ドアSE
    [SerializeField]
    AudioClip missSE; //失敗SE
    [SerializeField]
    UIScrollView selectView; //選択画面スクロールビュー
    [SerializeField]
    int loadSceneNum = 0; //ロードしたシーンのインデックス

    [SerializeField]
    GameObject titleUI; //タイトルUI
    [SerializeField]
    GameObject SelectUI; //セレクト画面UI
    [SerializeField]
    GameObject StageUI; //ステージUI
    [SerializeField]
    GameObject ClearUI; //クリアUI
    [SerializeField]
    GameObject GameOverUI; //ゲームオーバーUI
	[SerializeField]
	GameObject ConfirmUI; //広告表示確認UI
	[SerializeField]
	GameObject HintUI; //ヒントUI
	[SerializeField]
	UIButton edBtn;
    [SerializeField]
    UIButton opBtn;

    [SerializeField]
    public int playCount; //プレイ回数
    [SerializeField]
    public int clearNum; //クリアしたステージ数
    [SerializeField]
    public Gimmicks gimmicks; //現在ステージのギミック
    [SerializeField]
    public int nearCount; //近づいたステージ数
    [SerializeField]
    public bool movingFlag = false; //ワープ中のフラグ
    [SerializeField]
    public bool nearFlag = false; //近づいた状態のフラグ
    [SerializeField]
    public bool dialogFlag = false; //ダイアログ表示中のフラグ
    [SerializeField]
    public bool talkEnd = false; //テキストの表示中フラグ

    [SerializeField]
    public GameObject moveButtons; //左右移動ボタン
    [SerializeField]
    GameObject LB; //左ボタン
    [SerializeField]
    GameObject RB; //右ボタン
    [SerializeField]
    GameObject BB; //奥ボタン
    [SerializeField]
    GameObject itemFrame; //アイテム選択肢のオブジェクト
    [SerializeField]
    GameObject textBox; //テキストボックスのオブジェクト
    [SerializeField]
    GameObject hideButton; //ダイアログのタッチ範囲を広げるボタンのオブジェクト
    [SerializeField]
    GameObject NextButton; //次のテキスト（ストーリー）を表示するボタン

    [SerializeField]
    UISprite character; //ダイアログ用キャラクター画像
	[SerializeField]
	UISprite textB; //ダイアログ用テキストボックスのオブジェクト
	[SerializeField]
    UILabel textBoxLB; //ダイアログ用ラベル
    [SerializeField]
    UILabel hintTLB; //ヒントタイトル用ラベル
    [SerializeField]
    UILabel hintLB; //ヒントテキスト用ラベル

    public ItemData[] ItemDatas; //アイテムデータ配列（Unity上からScriptableObjectの配列で追加）
    /// <summary>
    /// Four slots holding item ids, where -1 means empty; OnResetItem rebuilds the array, and
    /// myItemSP and checks are indexed by the same slot numbers.
    /// </summary>
    public int[] myItem; //所持アイテムの配列
    public UISprite[] myItemSP; //スロットの画像配列
    /// <summary>
    /// Reused as the scan index while looking for a free slot, so after a pickup it holds the slot
    /// that was filled rather than a running count.
    /// </summary>
    public int myItemCount; //所持アイテムの数
    /// <summary>
    /// The slot index of the selected item, or -1 when nothing is selected.
    /// </summary>
    public int selectNum; //現在選択しているアイテム番号
    [SerializeField]
    GameObject[] checks; //スロット画像のチェックマーク配列
    [SerializeField]
    public GameObject timeFrame; //ステージ12で使用する経過時間のフレーム
    [SerializeField]
    public UILabel timeLable; //経過時間用ラベル

    [SerializeField]
    GameObject objDialog; //オブジェクトダイアログ
    [SerializeField]
    GameObject black; //黒幕
    [SerializeField]
    Transform propParent; //１２ステージ用プロップ親
    [SerializeField]
    MeshFilter dMeshFilter; //プロップ用メッシュフィルタ
    [SerializeField]
    MeshRenderer dMeshRenderer; //プロップ用メッシュレンダラ
    [SerializeField]
    MeshRenderer plane12; //１２ステージ用プレーン
    [SerializeField]
    Material[] materials; //プロップ用マテリアル配列

    [SerializeField]
    public bool lightFlag = false;
    [SerializeField]
    Light dLight;

    /// <summary>
    /// Plate i is shown once stage i+1 is cleared, so stages up to 12 need at least twelve entries
    /// here.
    /// </summary>
    [SerializeField]
    GameObject[] plate; //板（１２ステージ用）
    [SerializeField]
    Color[] doorColors; //ドア（１２ステージ用）
    [SerializeField]
    Material door;
    [SerializeField]
    UILabel bgmLb;
    [SerializeField]
    UILabel seLb;
    [SerializeField]
    GameObject setting; //設定画面
    [SerializeField]
    GameObject credit;
    /// <summary>
    /// Four select-screen overlays that updateSelect changes according to clearNum.
    /// </summary>
    [SerializeField]
    UISprite[] shadows;

	[SerializeField]
	OpEd oped;

    /// <summary>
    /// Preferences are read here, before Start reads the flags and clearNum. DOTween is started
    /// with recycling off, safe mode on and only errors logged.
    /// </summary>
    void Awake()
    {
        GetPlayerPrefs();
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);
    }

    void GetPlayerPrefs()
    {
        playCount = PlayerPrefs.GetInt("PlayerPrefsPlayCount", 0);
        // Defaults on a first run are no plays, stage 1 unlocked, and BGM and SE both on.
        clearNum = PlayerPrefs.GetInt("PlayerPrefsClearStageNum", 1);
        bgmFlag = PlayerPrefs.GetInt("PlayerPrefsBgm", 1) == 1;
        seFlag = PlayerPrefs.GetInt("PlayerPrefsSE", 1) == 1;
    }

    void ShowAdBanner()
    {
        banner.ShowRelative(320, 50, "YOUR_BANNER_NID");
    }
    void HideAdBanner()
    {
		banner.Hide();
    }

    public void ShowInter()
    {
        interAd_Android.ShowInterstitial("YOUR_INTERSTITIAL_NID", "#FFFFFF");
    }

    // Use this for initialization
    void Start()
    {
        audioBGM.mute = !bgmFlag;
        audioSE.mute = !seFlag;
        // NGUI plays its own UI sounds, so its global volume is tied to the SE setting as well as
        // the SE source.
        NGUITools.soundVolume = seFlag ? 1f : 0;

        bgmLb.text = bgmFlag ? "ON" : "OFF";
        seLb.text = seFlag ? "ON" : "OFF";

        //初期BGM再生
        ChangeBGM(PlayAudio.Title, true);

        //アイテム初期化
        OnResetItem();

        //選択画面スクロールビュー初期化
        selectView.ResetPosition();

        //プレイ回数確認
        if (playCount == 0) opBtn.isEnabled = false;

        //板処理
        for (int i = 0; i < clearNum - 1; i++)
        {
            // Stages below clearNum are already cleared; with clearNum 4, plates 0 to 2 are shown.
            plate[i].SetActive(true);
        }
        updateSelect();

        // Registers this GameObject as the receiver of video reward results, which arrive in
        // MovieRewardCallback.
        ShowAdBanner();
        movie.setMovieRewardSrcObject(gameObject);
    }

	/// <summary>
	/// Flips the BGM mute, updates the ON/OFF label and stores the new value as 1 or 0 under the
	/// key that GetPlayerPrefs reads.
	/// </summary>
	public void onBGM()
	{
		//BGM制御
		bgmFlag = !bgmFlag;
		audioBGM.mute = !bgmFlag;
		if (bgmFlag)
			bgmLb.text = "ON";
		else 
			bgmLb.text = "OFF";

		PlayerPrefs.SetInt("PlayerPrefsBgm", bgmFlag ? 1 : 0);
	}

	/// <summary>
	/// Works like onBGM, but also applies the NGUI sound volume so UI clicks follow the SE setting.
	/// </summary>
	public void onSE()
	{
		//SE制御
		seFlag = !seFlag;
		audioSE.mute = !seFlag;
        NGUITools.soundVolume = seFlag ? 1f : 0;
		if (seFlag)
			seLb.text = "ON";
		else
			seLb.text = "OFF";

		PlayerPrefs.SetInt("PlayerPrefsSE", seFlag ? 1 : 0);
	}

	public void TanaSE()
	{
		audioSE.PlayOneShot(tanaSE);
	}
	
	public void AnswerSE()
	{
		audioSE.PlayOneShot(answerSE);
	}

    public void NoiseSE()
    {
        audioSE.PlayOneShot(noiseSE);
    }

    public void TvNoiseSE()
    {
        audioSE.PlayOneShot(tvNoiseSE);
    }

    public void ClearSE()
    {
        audioSE.PlayOneShot(clearSE);
    }

    public void DoorSE()
    {
        audioSE.PlayOneShot(doorSE);
    }

    public void DoorOpenSE()
    {
        audioSE.PlayOneShot(doorOpenSE);
    }

    public void MissSE()
    {
        audioSE.PlayOneShot(missSE);
    }

    //設定画面表示
    public void ShowSetting()
    {
        setting.SetActive(true);
    }
    //設定画面非表示
    public void HideSetting()
    {
        setting.SetActive(false);
    }

    //クレジット表示
    public void ShowCredit()
    {
        // The settings panel is closed first so only the credits stay open.
        HideSetting();
        credit.SetActive(true);
    }
    //クレジット非表示
    public void HideCredit()
    {
        credit.SetActive(false);
    }

    /// <summary>
    /// Picks a clip by the enum's ordinal. With play false the clip is loaded but kept paused, and
    /// PlayBGM can start it later.
    /// </summary>
    public void ChangeBGM(PlayAudio audio, bool play)
    {
        // Asking for the track that is already current does nothing, so the music is not
        // restarted.
        if (playAudio == audio) return;
        // stop only pauses the current source without changing its clip, and PlayBGM refuses to
        // resume while stop is recorded.
        if (audio == PlayAudio.stop)
        {
            audioBGM.Pause();
        }
        else
        {
            audioBGM.clip = clipBGM[(int)audio];
            if (play)
                audioBGM.Play();
            else
                audioBGM.Pause();
        }
        playAudio = audio;
    }

    public void PlayBGM()
    {
        if (playAudio != PlayAudio.stop)
            audioBGM.Play();
    }

    /// <summary>
    /// Sets the select-screen overlays to match clearNum. Every two stages one overlay goes from
    /// shifted to the grade sprite to hidden, and the alphas of the later overlays change along the
    /// way. For example, clearNum 7 hides overlays 0 and 1, turns overlay 2 into the white grade
    /// sprite and sets overlay 3 to 0.88. Values of 1 or above 13 change nothing.
    /// </summary>
    void updateSelect()
    {
        switch (clearNum)
        {
            case 2:
                shadows[0].transform.localPositionX(225);
                break;
            case 3:
                shadows[0].gameObject.SetActive(false);
                break;
            case 4:
                shadows[0].gameObject.SetActive(false);
                shadows[1].spriteName = "stselect_grade";
                shadows[1].color = Color.white;
                shadows[2].alpha = 0.88f;
                shadows[3].alpha = 0.92f;
                break;
            case 5:
                shadows[0].gameObject.SetActive(false);
                shadows[1].transform.localPositionX(225);
                shadows[1].spriteName = "stselect_grade";
                shadows[1].color = Color.white;
                shadows[2].alpha = 0.88f;
                shadows[3].alpha = 0.92f;
                break;
            case 6:
                shadows[0].gameObject.SetActive(false);
                shadows[1].gameObject.SetActive(false);
                shadows[2].alpha = 0.88f;
                shadows[3].alpha = 0.92f;
                break;
            case 7:
                shadows[0].gameObject.SetActive(false);
                shadows[1].gameObject.SetActive(false);
                shadows[2].spriteName = "stselect_grade";
                shadows[2].color = Color.white;
                shadows[3].alpha = 0.88f;
                break;
            case 8:
                shadows[0].gameObject.SetActive(false);
                shadows[1].gameObject.SetActive(false);
                shadows[2].transform.localPositionX(225);
                shadows[2].spriteName = "stselect_grade";
                shadows[2].color = Color.white;
                shadows[3].alpha = 0.88f;
                break;
            case 9:
                shadows[0].gameObject.SetActive(false);
                shadows[1].gameObject.SetActive(false);
                shadows[2].gameObject.SetActive(false);
                shadows[3].alpha = 0.88f;
                break;
            case 10:
                shadows[0].gameObject.SetActive(false);
                shadows[1].gameObject.SetActive(false);
                shadows[2].gameObject.SetActive(false);
                shadows[3].spriteName = "stselect_grade";
                shadows[3].color = Color.white;
                break;
            case 11:
                shadows[0].gameObject.SetActive(false);
                shadows[1].gameObject.SetActive(false);
                shadows[2].gameObject.SetActive(false);
                shadows[3].transform.localPositionX(225);
                shadows[3].spriteName = "stselect_grade";
                shadows[3].color = Color.white;
                break;
            case 12:
                shadows[0].gameObject.SetActive(false);
                shadows[1].gameObject.SetActive(false);
                shadows[2].gameObject.SetActive(false);
                shadows[3].gameObject.SetActive(false);
                break;
            case 13:
                // Only full progress enables the ending button.
                edBtn.isEnabled = true;
                shadows[0].gameObject.SetActive(false);
                shadows[1].gameObject.SetActive(false);
                shadows[2].gameObject.SetActive(false);
                shadows[3].gameObject.SetActive(false);
                break;
                
        }
    }

	public void showOP()
	{
		//BGM変更
        ChangeBGM(PlayAudio.Op,true);

		// OpEd takes over playback and reports back through EndOped.
		oped.OpStart();
	}

	public void showED()
	{
		//BGM変更
        ChangeBGM(PlayAudio.Ed,true);

		oped.EdStart();
	}

    /// <summary>
    /// Called when the opening (op true) or ending (op false) finishes. Either way the music
    /// switches to the stage-select track.
    /// </summary>
    public void EndOped(bool op)
    {
        if (op)
        {
            //BGM変更
            ChangeBGM(PlayAudio.StageSelect, true);

            // GameStart has already raised playCount to 1 before a first-run opening ends. That
            // run unlocks the opening button and goes on to stage select, while any later replay
            // only changes the music.
            if (playCount == 1)
            {
                opBtn.isEnabled = true;
                //選択画面遷移
                StageSelect();
            }
        }
        else
        {
            //BGM変更
            ChangeBGM(PlayAudio.StageSelect, true);
            // The ending after stage 12 is started from OpenDoor while the stage is still loaded.
            // In that case the clear screen follows it, with its Result BGM.
            if (StageUI.activeSelf)
            {
                ClearUIWaitShow();
            }
        }
    }

    //ゲームスタート
    public void GameStart()
    {
        // On a first run the opening plays and reaches stage select through EndOped. Otherwise the
        // game goes straight to stage select.
        if (playCount == 0)
            showOP();
        else
            StageSelect();

        // The count is raised and saved after the branch has read it, so the branch still sees 0
        // on the first run.
        playCount++;
        PlayerPrefs.SetInt("PlayerPrefsPlayCount", playCount);
		PlayerPrefs.Save();
    }


    //選択画面
    public void StageSelect()
    {
        HideAdBanner();

        //BGM変更
        ChangeBGM(PlayAudio.StageSelect, true);

        titleUI.SetActive(false);
        SelectUI.SetActive(true);
        selectView.ResetPosition();
    }

    //ステージ選択
    public void SelectStage()
    {
        // Each stage button is named with its stage number, so a name that is not a number makes
        // int.Parse throw.
        int n = int.Parse(UIButton.current.name);
        // Stages beyond the highest unlocked one are ignored; with clearNum 3, stage 4 does
        // nothing.
        if (clearNum < n) return;

        //画面遷移
        SelectUI.SetActive(false);
        StageUI.SetActive(true);

        //ステージ読み込み
        loadSceneNum = n;
        // Additive loading keeps this manager and its UI alive, and the stage scene sits on top of
        // them.
        Application.LoadLevelAdditive(loadSceneNum);

        //ライト
        if (n != 12)
        {
            lightFlag = true;
            dLight.enabled = true;
            timeFrame.SetActive(false);

            //BGM変更
            ChangeBGM(PlayAudio.Stage, true);
        }
        else
        {
            lightFlag = false;
            dLight.enabled = false;

            //BGM変更
            ChangeBGM(PlayAudio.StageLast, true);
        }

        //Analytics
        GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
        GoogleAnalytics.Client.SetEventCategory("ステージ" + loadSceneNum);
        GoogleAnalytics.Client.SetEventAction("スタート");
        GoogleAnalytics.Client.Send();

        ShowAdBanner();
    }

    //ゲーム停止（アイテム破棄）
    public void OnBack()
    {
        // Leaving is blocked while a move is in progress, and the same guard is used in OnNext and
        // OnTitle.
        if (movingFlag) return;
        // Items and movement state are cleared before the stage scene is unloaded.
        OnResetItem();
        Application.UnloadLevel(loadSceneNum);
        StageUI.SetActive(false);
        titleUI.SetActive(true);

        //BGM変更
        ChangeBGM(PlayAudio.Title, true);
    }

    //ゲームオーバーから次へ
    public void OnGameOverNext()
    {
        GameOverUI.SetActive(false);
        OnNext();
    }

    //ゲームオーバーからタイトルへ
    public void OnGameOverTitle()
    {
        GameOverUI.SetActive(false);
        OnTitle();
        ShowAdBanner();
    }

    //次へ
    public void OnNext()
    {
        // Returns to stage select from a cleared or failed stage. It restores the item frame and
        // move buttons that OpenDoor or GameOverUIShow hid.
        if (movingFlag) return;
        OnResetItem();
        Application.UnloadLevel(loadSceneNum);
        ClearUI.SetActive(false);
        StageUI.SetActive(false);
        SelectUI.SetActive(true);
        itemFrame.SetActive(true);
        moveButtons.SetActive(true);

        //BGM変更
        ChangeBGM(PlayAudio.StageSelect, true);

        HideAdBanner();
    }

    //ゲーム停止（アイテム破棄）
    public void OnTitle()
    {
        if (movingFlag) return;
        OnResetItem();
        Application.UnloadLevel(loadSceneNum);
        StageUI.SetActive(false);
        titleUI.SetActive(true);
        ClearUI.SetActive(false);
        itemFrame.SetActive(true);
        moveButtons.SetActive(true);

        //BGM変更
        ChangeBGM(PlayAudio.Title, true);

        ShowAdBanner();
    }

    //ドアオープン順番待ち
    public void OpenDoor()
    {
        // The item frame and move buttons are hidden at once, and the result appears after a 0.75
        // second delay. Invoke finds the method by its name string, so renaming ClearUIWaitShow or
        // showED breaks this.
        DoorOpenSE();
        itemFrame.SetActive(false);
        moveButtons.SetActive(false);
        // Stage 12 plays the ending first, and EndOped then calls ClearUIWaitShow.
        if (loadSceneNum != 12)
            Invoke("ClearUIWaitShow", 0.75f);
        else
            Invoke("showED", 0.75f);
    }

    //ドアオープン待ち実体
    void ClearUIWaitShow()
    {
        //クリアSE再生
        ClearSE();

        //クリアUI表示
        ClearUI.SetActive(true);

        //Analytics
        GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
        GoogleAnalytics.Client.SetEventCategory("ステージ" + loadSceneNum);
        GoogleAnalytics.Client.SetEventAction("クリア");
        GoogleAnalytics.Client.Send();

        // Replaying an earlier stage records a clear but does not move progress. Clearing stage 5
        // with clearNum 5 shows plate 4, raises clearNum to 6, stores it and updates the overlays.
        if (clearNum == loadSceneNum)
        {
            if (clearNum < 13)
                plate[clearNum - 1].SetActive(true);

            clearNum++;
            // The cap keeps clearNum at 13 after stage 12, the value that enables the ending
            // button.
            clearNum = Mathf.Min(clearNum,13);
            PlayerPrefs.SetInt("PlayerPrefsClearStageNum", clearNum);
            updateSelect();
        }

        //BGM変更
        ChangeBGM(PlayAudio.Result, true);
    }

    //ゲームオーバー
    public void GameOverUIShow()
    {
        //オブジェクトダイアログが出ていたら消す
        if (objDialog.activeSelf)
        {
            dialogFlag = false;
            black.SetActive(false);
            hideButton.SetActive(false);
            objDialog.SetActive(false);
            textBox.SetActive(false);
        }
        GameOverUI.SetActive(true);
        itemFrame.SetActive(false);
        moveButtons.SetActive(false);

        //BGM変更
        ChangeBGM(PlayAudio.GameOver, true);
    }

    //次へ
    public void MoveNext()
    {
        // movingFlag stays set until MoveComp runs, so taps made during a move are dropped.
        if (movingFlag) return;
        movingFlag = true;
        gimmicks.OnNext();
    }
    //前へ
    public void MovePrev()
    {
        if (movingFlag) return;
        movingFlag = true;
        gimmicks.OnPrev();
    }
    //戻る
    public void MoveBack()
    {
        if (movingFlag || !nearFlag) return;
		nearCount--;
        if (nearCount <= 0)
        {
            nearFlag = false;
            movingFlag = true;
            BB.SetActive(false);
            LB.SetActive(true);
            RB.SetActive(true);
        }
        gimmicks.OnBack();
    }
    //近づく
    public bool MoveNear()
    {
        if (movingFlag || dialogFlag) return true;

        // Each accepted approach raises nearCount, and MoveBack needs the same number of steps to
        // return.
        nearCount++;
        nearFlag = true;
        movingFlag = true;
        BB.SetActive(true);
        LB.SetActive(false);
        RB.SetActive(false);
        return false;
    }
    //移動終了後処理
    public void MoveComp()
    {
        movingFlag = false;
        gimmicks.OnComp(nearFlag);
    }

    //アイテムのリセット
    void OnResetItem()
    {
        //各初期化
        selectNum = -1;
        nearCount = 0;
        myItemCount = 0;
        myItem = new int[] { -1, -1, -1, -1 };
        foreach (UISprite s in myItemSP)
        {
            s.spriteName = "clear";
        }
        foreach(GameObject g in checks)
        {
            g.SetActive(false);
        }
        ClearUI.SetActive(false);
        BB.SetActive(false);
        LB.SetActive(true);
        RB.SetActive(true);
        movingFlag = false;
        dialogFlag = false;
        nearFlag = false;
    }

    /// <summary>
    /// Text and character number passed to OnTapItemCustom, kept until showItemDialog reads them
    /// for the custom case.
    /// </summary>
    string cTxt;
    int cNum;
    /// <summary>
    /// True while a story line is still typing, so the next tap completes it instead of starting a
    /// new line.
    /// </summary>
    [SerializeField]
    bool talkFlag = false;
    /// <summary>
    /// Set for the stage 12 story, so storyEnd shows the timer frame.
    /// </summary>
    [SerializeField]
    bool stage12Flag = false;

    /// <summary>
    /// Works like OnTapItem, but the dialog shows the caller's text and character instead of the
    /// item's own pickup text.
    /// </summary>
    public void OnTapItemCustom(int id,string txt,int chara)
    {
        if (dialogFlag) return;
        cTxt = txt;
        cNum = chara;

        //スロットがあるか
        myItemCount = 0;
        // Scans for the first empty slot. With myItem {3,-1,5,-1} the scan stops at slot 1.
        while (myItemCount < 4)
        {
            if (myItem[myItemCount] == -1)
            {
                //スロット見つけた
                break;
            }
            myItemCount++;
        }
        //なかったら次へ行かない
        if (myItemCount == 4)
        {
            Debug.Log("それ以上持てません");
            return;
        }

        //あったら登録
        myItem[myItemCount] = id;
        myItemSP[myItemCount].spriteName = ItemDatas[id].ItemSpName;

        //表示
        showItemDialog(id, false, true);
    }

    /// <summary>
    /// The active talk script. showTalkDialog points it at first, eleven or last.
    /// </summary>
    [SerializeField]
    [Multiline]
    string[] texts;
    [SerializeField]
    [Multiline]
    string[] first;
    [SerializeField]
    [Multiline]
    string[] eleven;
    [SerializeField]
    [Multiline]
    string[] last;
    [SerializeField]
    [Multiline]
    string[] hint;
    /// <summary>
    /// Character number for each line of texts, so it has to be at least as long as texts. A value
    /// of -1 keeps the last sprite and greys it.
    /// </summary>
    [SerializeField]
    int[] sps;
    [SerializeField]
    int[] firstSP;
    [SerializeField]
    int[] elevenSP;
    [SerializeField]
    int[] lastSP;

    [SerializeField]
    int talkNum = 0;
    [SerializeField]
    int talkMax = 0;
    [SerializeField]
    float talkSpeed = 0.0f;

    [SerializeField]
    GameObject background;
    

    /// <summary>
    /// Reports whether at least one slot is free, using the same scan as the pickup methods but
    /// without changing myItemCount.
    /// </summary>
    public bool ItemCount()
    {
       int i =  0;
        for(;i< 4; i++)
        {
            if (myItem[i] == -1)
                break;
        }
        return i < 4;
    }

    //アイテム取得
    public void OnTapItem(int id)
    {
        if (dialogFlag) return;
        //スロットがあるか
        myItemCount = 0;
        while (myItemCount < 4)
        {
            if (myItem[myItemCount] == -1)
            {
                //スロット見つけた
                break;
            }
            myItemCount++;
        }
        //なかったら次へ行かない
        if (myItemCount == 4)
        {
            Debug.Log("それ以上持てません");
            return;
        }

        //あったら登録
        myItem[myItemCount] = id;
        myItemSP[myItemCount].spriteName = ItemDatas[id].ItemSpName;

        //表示
        showItemDialog(id, false, false);
    }

    /// <summary>
    /// Turns the selected slot into the item id it holds, or -1 when nothing is selected.
    /// </summary>
    public int getSelectItem()
    {
        if (selectNum == -1) return -1;
        return myItem[selectNum];
    }

    //アイテム選択
    public void OnItemSelect()
    {
        //ボタンの名前がスロットの対応番号
        int n = int.Parse(UIButton.current.name);
        //取得していないかダイアログ表示中は処理しない
        if (myItem[n] == -1 || dialogFlag) return;
        //選択中なにかあれば
        if (selectNum != -1)
        {
            //同じアイテムだったら詳細だす
            if (selectNum == n)
            {
                showItemDialog(myItem[selectNum], true, false);
                return;
            }//違ったら今までのやつ非選択へ
            else
            {
                checks[selectNum].SetActive(false);
            }
        }
        //選択番号を代入してチェックをアクティブに
        selectNum = n;
        checks[selectNum].SetActive(true);
    }

    //選択アイテムを使う
    public bool OnUseSelectItem()
    {
        return OnUseSelectItem(selectNum);
    }

    //選択アイテムを使う
    public bool OnUseSelectItem(int useNum)
    {
        if (useNum != -1)
        {
            //アイテム正解処理
            Debug.Log("選択中");
            myItemSP[useNum].spriteName = "clear";
            checks[useNum].SetActive(false);
            myItem[useNum] = -1;
            selectNum = -1;
            return true;
        }
        else
        {
            Debug.Log("未選択");
            return false;
        }
    }

    //アイテム説明表示
    void showItemDialog(int id, bool confirm, bool custom)
    {
        // Only one dialog at a time. hideObjDialog releases the lock.
        if (dialogFlag) return;

        //ダイアログ動作
        dialogFlag = true;
        moveButtons.SetActive(false);
        black.SetActive(true);

        //マテリアル描画
        if (ItemDatas[id].materialFlag)
        {
            plane12.gameObject.SetActive(true);
            dMeshRenderer.enabled = false;
            propParent.eulerAngles = Vector3.zero;
            plane12.material = ItemDatas[id].material;
        }
        else
        {
            plane12.gameObject.SetActive(false);
            dMeshRenderer.enabled = true;
            dMeshRenderer.material = materials[ItemDatas[id].ItemMaterial];
            dMeshFilter.mesh = ItemDatas[id].ItemMesh;
            propParent.localRotation = Quaternion.Euler(ItemDatas[id].ItemPRotate);
            propParent.setScaleXYZ(ItemDatas[id].ItemPScale);
        }

        //確認か取得タイプか
        if (confirm)
        {
            showDialog(ItemDatas[id].ItemInfo, 1, true);
        }
        else if (custom)
        {
            showDialog(cTxt, cNum, true);
        }
        else 
        {
            showDialog(ItemDatas[id].ItemRAT, ItemDatas[id].ItemRAS, true);
        }

    }

    //ダイアログ表示
    /*
     *  string st ダイアログ表示文字列
     *  int chara ダイアログキャラクター
     *  bool prop trueでプロップを表示
     */
    public void showDialog(string st,int chara,bool prop)
    {
        //キャラ表示
        character.spriteName = "chara_" + chara;
        //あとは同処理
        showDialog(st, prop);
    }
    //引数違い
    public void showDialog(string st,bool prop)
    {
		// talkEnd stays false until the text has fully appeared, and hideObjDialog ignores taps
		// until then.
		talkEnd = false;
		// Typing takes 0.065 seconds per character; a 40-character line takes 2.6 seconds.
		float time = st.Length * 0.065f;
        //プロップ表示の有無
        propParent.gameObject.SetActive(prop);
        //表示
        objDialog.SetActive(true);
        hideButton.SetActive(true);
        textBox.SetActive(true);

        //文字送り
        textBoxLB.text = string.Empty;
        // Tweening from an empty string to st reveals the text character by character at a linear
        // rate.
        DOTween.To(() => { return string.Empty; }, x => textBoxLB.text = x, st, time)
            .SetEase(Ease.Linear) 
            .OnComplete(() => { talkEnd = true; });
    }

    //対話開始
    public void showTalkDialog(int stage)
    {
        itemFrame.SetActive(false);
        background.SetActive(true);
        textBox.SetActive(true);
        NextButton.SetActive(true);
        textBoxLB.text = string.Empty;

        switch (stage)
        {
            case 1:
                stage12Flag = false;
                texts = first;
                talkMax = texts.Length;
                talkNum = 0;
                sps = firstSP;
                break;
            case 11:
                stage12Flag = false;
                texts = eleven;
                talkMax = texts.Length;
                talkNum = 0;
                sps = elevenSP;
                break;
            case 12:
                stage12Flag = true;
                texts = last;
                talkMax = texts.Length;
                talkNum = 0;
                sps = lastSP;
                break;
        }


        NextTalk();
    }

    //次の会話
    public void NextTalk()
    {
        if (talkNum >= talkMax)
        {
            storyEnd();
        }
        else
        {
            if (talkFlag)
            {
                DOTween.Complete("story");
            }
            else
            {
                talkFlag = true;
                talkSpeed = texts[talkNum].Length * 0.065f;
                if (sps[talkNum] != -1)
                {
                    character.color = Color.white;
                    character.spriteName = "chara_" + sps[talkNum];
                }
                else
                {
                    character.color = Color.gray;
                }
                // The "story" id lets DOTween.Complete finish this tween from a later tap.
                DOTween.To(() => { return string.Empty; }, x => textBoxLB.text = x, texts[talkNum], talkSpeed)
                    .SetEase(Ease.Linear)
                    .OnComplete(storyComp)
                    .SetId("story");
            }
        }
    }

    void storyComp()
    {
        // The line counter only advances when a line finishes typing, whether it finished on its
        // own or was completed early.
        talkNum++;
        talkFlag = false;
    }

    void storyEnd()
    {
        // The guard stops extra taps after the talk has closed from notifying the gimmicks again.
        if (!textBox.activeSelf) return;

        gimmicks.StoryEnd();

        character.color = Color.white;
        textBox.SetActive(false);
        NextButton.SetActive(false);
        background.SetActive(false);
        itemFrame.SetActive(true);

        if (stage12Flag)
            timeFrame.SetActive(true);
    }

    //オブジェクトダイアログを隠す
	public void hideObjDialog()
    {
		if (!talkEnd) return;
        //ダイアログ動作
        dialogFlag = false;
        black.SetActive(false);
        moveButtons.SetActive(true);
        hideButton.SetActive(false);
        objDialog.SetActive(false);
        textBox.SetActive(false);
    }

    //ライト切り替え
    public void OnLight()
    {
        lightFlag = !lightFlag;
        dLight.enabled = lightFlag;
    }

    //ヒント用動画広告再生
    public void showConfirm()
    {
        //広告表示
        movie.playMovieReward();
    }

    //広告表示確認を閉じる
    public void hideConfirm()
    {
        ConfirmUI.SetActive(false);
    }

    //ヒントクリックイベント
    public void OnHint()
    {
        if (movie.isPreparedMovieReward())//広告の準備されていますか
        {
            //表示用プレハブをアクティブにする
            ConfirmUI.SetActive(true);
        }
        else
        {
            //ダイアログ動作
            showDialog("電波が悪くて動画が再生できないみたい！", 3, false);
        }
    }

    //ヒント表示
    public void showHint()
    {
        HintUI.SetActive(true);
        hintTLB.text = "ステージ" + loadSceneNum;
        // Hints are indexed by stage number, so stage 12 needs at least thirteen entries in this
        // array.
        hintLB.text = hint[loadSceneNum];

        //Analytics
        GoogleAnalytics.Client.CreateHit(GoogleAnalyticsHitType.EVENT);
        GoogleAnalytics.Client.SetEventCategory("ステージヒント");
        GoogleAnalytics.Client.SetEventAction("ヒント" + loadSceneNum);
        GoogleAnalytics.Client.Send();
    }

    //ヒント表示中止
    public void hideHint()
    {
        HintUI.SetActive(false);
    }

    /// <summary>
    /// Receives the reward video's status as the first element of the argument list. The
    /// confirmation panel closes for every status, and only a successful reward shows the hint.
    /// </summary>
    void MovieRewardCallback(ArrayList vars)
    {
		hideConfirm();

        int _rewardStatus = (int)vars[0];

        switch ((AdfurikunMovieRewardUtility.ADF_MovieStatus)_rewardStatus)
        {
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.PLAYING:
                break;
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.PLAY_SUCCESS:
                break;
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.REWARD_SUCCESS://動画の再生が完了しました - リワードの付与処理に成功しました
                //ここでヒントを表示する
                showHint();
                break;
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.REWARD_FAIL://動画の再生が完了しました - リワードの付与処理を中断しました
                break;
            case AdfurikunMovieRewardUtility.ADF_MovieStatus.PLAY_FAIL:
                break;
            default:
                return;
        }
    }

}
