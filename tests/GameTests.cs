/*
 * xUnit tests that drive the game the way the example host does. Each test's constructor deletes
 * the saved prefs file, resets the engine and builds a fresh title scene, then feeds typed taps
 * through TitleScene.Tap and checks fields, widget states, printed lines and analytics hits.
 * Console output is captured in log, so Said returns whatever was printed since its last call. The
 * tests share the static engine, PlayerPrefs and the analytics list, so parallel running is turned
 * off for the whole assembly.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

//ジョブごとのテスト：例のシーンで、毎回新しい世界から
public class GameTests
{
    readonly StringWriter log = new StringWriter();
    GameManager gm;

    public GameTests()
    {
        // Deleting the file starts every test without saved prefs from an earlier test.
        File.Delete("PlayerPrefs.txt");
        Launch();
    }

    //起動（Awake, Start）
    void Launch()
    {
        Engine.Reset();
        // The hit list is static, so it is emptied by hand.
        GoogleAnalytics.Sent.Clear();
        // Capture is set before Build; Build's silencing puts this writer back when it finishes.
        Console.SetOut(log);
        gm = TitleScene.Build();
        // The launch frame, in which Awake and Start run.
        Engine.Step(0);
    }

    void LaunchWith(int clearNum, int playCount)
    {
        PlayerPrefs.SetInt("PlayerPrefsClearStageNum", clearNum);
        PlayerPrefs.SetInt("PlayerPrefsPlayCount", playCount);
        // The values are saved to file before the relaunch, so the fresh world reads them at
        // start.
        PlayerPrefs.Save();
        Launch();
    }

    object Do(params string[] lines)
    {
        object result = null;
        foreach (string l in lines)
            result = TitleScene.Tap(gm, l);
        return result;
    }

    T F<T>(string field)
    {
        return TitleScene.Field<T>(gm, field);
    }

    bool Shown(string field)
    {
        return F<GameObject>(field).activeSelf;
    }

    string Text(string field)
    {
        return F<UILabel>(field).text;
    }

    string Bgm
    {
        get { return F<AudioSource>("audioBGM").clip.name; }
    }

    //前回から出た行
    string Said()
    {
        string s = log.ToString();
        log.GetStringBuilder().Clear();
        return s;
    }

    void Pick(int id)
    {
        // The wait lets the pickup text finish typing, because hideObjDialog does nothing before
        // then.
        Do("OnTapItem " + id, "wait 3", "hideObjDialog");
    }

    [Fact]
    public void LaunchReadsSavedStateAndShowsTitle()
    {
        PlayerPrefs.SetInt("PlayerPrefsBgm", 0);
        LaunchWith(4, 2);
        // A stored BGM setting of 0 mutes the music and labels it OFF, while the unset SE setting
        // stays ON.
        Assert.Equal(2, gm.playCount);
        Assert.True(F<AudioSource>("audioBGM").mute);
        Assert.False(F<AudioSource>("audioSE").mute);
        Assert.Equal("OFF", Text("bgmLb"));
        Assert.Equal("ON", Text("seLb"));
        Assert.Equal(1f, NGUITools.soundVolume);
        Assert.Equal("Title", Bgm);
        Assert.True(F<AudioSource>("audioBGM").isPlaying);
        Assert.All(gm.myItem, i => Assert.Equal(-1, i));
        Assert.True(F<UIButton>("opBtn").isEnabled);
        // With clearNum 4, the first three plates show and the fourth does not.
        Assert.Equal(new[] { true, true, true, false }, F<GameObject[]>("plate").Take(4).Select(p => p.activeSelf));
        Assert.Contains("banner 320x50 shown", Said());
    }

    [Fact]
    public void SelectScreenShadowsFollowProgress()
    {
        UISprite[] s = F<UISprite[]>("shadows");
        // On a fresh launch every shadow shows and both replay buttons are disabled.
        Assert.True(s.All(x => x.gameObject.activeSelf) && !F<UIButton>("opBtn").isEnabled && !F<UIButton>("edBtn").isEnabled);
        LaunchWith(2, 0);
        // With clearNum 2, the first shadow is moved to x = 225 instead of hidden.
        Assert.Equal(225f, F<UISprite[]>("shadows")[0].transform.localPosition.x);
        LaunchWith(4, 0);
        s = F<UISprite[]>("shadows");
        Assert.False(s[0].gameObject.activeSelf);
        Assert.Equal("stselect_grade", s[1].spriteName);
        // With clearNum 4, the first shadow hides, the second turns into the grade sprite, and the
        // next two take alphas of 0.88 and 0.92.
        Assert.Equal(new[] { 0.88f, 0.92f }, new[] { s[2].alpha, s[3].alpha });
        LaunchWith(12, 0);
        Assert.True(F<UISprite[]>("shadows").All(x => !x.gameObject.activeSelf) && !F<UIButton>("edBtn").isEnabled);
        LaunchWith(13, 0);
        // The ending button is enabled only once clearNum reaches 13; at 12 it stays disabled.
        Assert.True(F<UIButton>("edBtn").isEnabled);
    }

    [Fact]
    public void SettingsSwitchesAreSavedForNextLaunch()
    {
        // A single tap of each switch turns it from ON to OFF.
        Do("ShowSetting", "onBGM", "onSE");
        Assert.True(Shown("setting"));
        Assert.True(F<AudioSource>("audioBGM").mute && F<AudioSource>("audioSE").mute);
        Assert.Equal(0f, NGUITools.soundVolume);
        Do("ShowCredit");
        Assert.True(Shown("credit") && !Shown("setting"));
        Do("HideCredit");
        Assert.False(Shown("credit"));
        // Saved explicitly, so the relaunch reads the switches back.
        PlayerPrefs.Save();
        Launch();
        Assert.Equal("OFF", Text("bgmLb"));
        Assert.Equal("OFF", Text("seLb"));
        Assert.True(F<AudioSource>("audioSE").mute);
    }

    [Fact]
    public void FirstStartPlaysOpeningThenLaterStartsGoToSelect()
    {
        // On a fresh launch, GameStart plays the opening.
        Do("GameStart");
        Assert.True(TitleScene.Field<GameObject>(F<OpEd>("oped"), "opScreen").activeSelf);
        Assert.Equal("Op", Bgm);
        // Ten seconds is OpEd's default opTime, after which the select screen appears.
        Do("wait 10");
        Assert.True(Shown("SelectUI") && !Shown("titleUI"));
        Assert.True(F<UIButton>("opBtn").isEnabled);
        Assert.Equal("StageSelect", Bgm);
        Launch();
        Do("GameStart");
        Assert.True(Shown("SelectUI"));
        // The second launch skips the opening, and playCount reaches 2.
        Assert.Equal(2, gm.playCount);
    }

    [Fact]
    public void ReplayedOpeningAndEndingReturnToSelectMusic()
    {
        // All stages are cleared and the game was played once, so both replays are allowed.
        LaunchWith(13, 1);
        Do("GameStart", "showOP");
        Assert.Equal("Op", Bgm);
        Do("wait 10", "showED");
        Assert.Equal("Ed", Bgm);
        Do("wait 10");
        Assert.Equal("StageSelect", Bgm);
        Assert.True(Shown("SelectUI") && !Shown("ClearUI"));
    }

    [Fact]
    public void ChoosingAStageLoadsItsScene()
    {
        // On a fresh launch, tapping stage 2 leaves the title up and loads no stage.
        Do("SelectStage 2");
        Assert.True(Shown("titleUI") && !Shown("StageUI"));
        LaunchWith(12, 1);
        Do("GameStart", "SelectStage 3");
        Assert.True(Shown("StageUI") && !Shown("SelectUI") && !Shown("timeFrame"));
        Assert.NotNull(gm.gimmicks);
        Assert.True(F<Light>("dLight").enabled);
        Assert.Equal("Stage", Bgm);
        // The hit's category names the stage and its action marks the start.
        Assert.Equal("EVENT ステージ3 / スタート", GoogleAnalytics.Sent.Last());
        Assert.Contains("banner 320x50 shown", Said());
        // Stage 12 turns the directional light off and plays its own track.
        Do("OnNext", "SelectStage 12");
        Assert.False(F<Light>("dLight").enabled);
        Assert.Equal("StageLast", Bgm);
    }

    [Fact]
    public void TurningGoesThroughGimmicksAndEndsInMoveComp()
    {
        // Turning back from wall 0 ends on wall 3 once moveTime, 0.5 seconds, has passed.
        Do("SelectStage 1", "MovePrev");
        Assert.True(gm.movingFlag);
        Do("wait 0.5");
        Assert.False(gm.movingFlag);
        Assert.Contains("walls3 shown", Said());
        Do("MoveNext", "wait 0.5");
        Assert.Contains("walls0 shown", Said());
    }

    [Fact]
    public void MovesAreRefusedWhileMovingAndNearViewSwapsButtons()
    {
        // MovePrev, tapped while the first turn is running, is refused, so only wall 1 ends up
        // shown.
        Do("SelectStage 1", "MoveNext", "MovePrev", "wait 1");
        Assert.Contains("walls1 shown", Said());
        Assert.Equal(false, Do("MoveNear"));
        // In the near view only the back button BB shows.
        Assert.True(Shown("BB") && !Shown("LB") && !Shown("RB"));
        Assert.Equal(true, Do("MoveNear"));
        Do("MoveComp", "MoveNear", "MoveComp", "MoveBack", "wait 1");
        Assert.False(Shown("LB"));
        Do("MoveBack", "wait 1");
        Assert.True(Shown("LB") && Shown("RB") && !Shown("BB"));
        Do("OnTapItem 0");
        // With the pickup dialog open, MoveNear returns true.
        Assert.Equal(true, Do("MoveNear"));
    }

    [Fact]
    public void PickedItemTakesFirstEmptySlotAndOpensItsDialog()
    {
        // The key, item 0, goes into the first empty slot, slot 0.
        Do("SelectStage 1", "OnTapItem 0", "wait 1");
        Assert.Equal(0, gm.myItem[0]);
        Assert.Equal("item_key", gm.myItemSP[0].spriteName);
        Assert.True(Shown("objDialog"));
        Assert.Equal("chara_1", F<UISprite>("character").spriteName);
        Assert.Equal("鍵を見つけた！", Text("textBoxLB"));
        // ItemMaterial 0 picks materials[0] for the prop, and ItemPScale 1.5 becomes its uniform
        // scale.
        Assert.Equal(F<Material[]>("materials")[0], F<MeshRenderer>("dMeshRenderer").material);
        Assert.Equal(1.5f, F<Transform>("propParent").localScale.y);
        // The arguments are item id 2, custom text and character 3; the memo sets materialFlag, so
        // its plane shows instead of a prop.
        Do("hideObjDialog", "OnTapItemCustom 2 メモだ 3", "wait 1");
        Assert.Equal("item_memo", gm.myItemSP[1].spriteName);
        Assert.True(F<MeshRenderer>("plane12").gameObject.activeSelf);
        Assert.Equal("chara_3", F<UISprite>("character").spriteName);
        Assert.Equal("メモだ", Text("textBoxLB"));
    }

    [Fact]
    public void SlotsAreSelectedInspectedAndUsed()
    {
        Do("SelectStage 1");
        Assert.Equal(-1, gm.getSelectItem());
        Assert.Equal(false, Do("OnUseSelectItem"));
        foreach (int id in new[] { 0, 1, 2, 0 })
            Pick(id);
        // Four picks fill all four slots, so ItemCount reports false and a fifth item is refused.
        Assert.Equal(false, Do("ItemCount"));
        Do("OnTapItem 1");
        Assert.Contains("それ以上持てません", Said());
        // Selecting slot 2 moves the check from slot 1 to slot 2.
        Do("OnItemSelect 1", "OnItemSelect 2");
        Assert.False(F<GameObject[]>("checks")[1].activeSelf);
        Assert.True(F<GameObject[]>("checks")[2].activeSelf);
        Assert.Equal(2, gm.getSelectItem());
        // Tapping the selected slot again opens that item's info text.
        Do("OnItemSelect 2", "wait 2");
        Assert.Equal("数字が書いてある。", Text("textBoxLB"));
        Do("hideObjDialog");
        // Using the item empties its slot to -1 with the clear sprite and drops the selection.
        Assert.Equal(true, Do("OnUseSelectItem"));
        Assert.Equal(-1, gm.myItem[2]);
        Assert.Equal("clear", gm.myItemSP[2].spriteName);
        Assert.Equal(-1, gm.getSelectItem());
        Assert.Equal(true, Do("ItemCount"));
    }

    [Fact]
    public void DialogTypesItsTextWithTheCharacter()
    {
        // The typing stub reveals text in proportion to elapsed time, so after 0.1 seconds only
        // the first of six characters shows.
        Do("showDialog あいうえおか 2 false", "wait 0.1");
        Assert.Equal("chara_2", F<UISprite>("character").spriteName);
        Assert.Equal("あ", Text("textBoxLB"));
        Assert.False(gm.talkEnd);
        Do("wait 0.3");
        Assert.Equal("あいうえおか", Text("textBoxLB"));
        Assert.True(gm.talkEnd);
    }

    [Fact]
    public void DialogClosesOnlyAfterItsTextAndBringsBackMoveButtons()
    {
        Do("SelectStage 1", "OnTapItem 0", "hideObjDialog");
        // hideObjDialog is ignored while the text is still typing.
        Assert.True(Shown("objDialog") && !Shown("moveButtons"));
        Do("wait 1", "hideObjDialog");
        Assert.True(!Shown("objDialog") && Shown("moveButtons"));
        Assert.False(gm.dialogFlag);
    }

    [Fact]
    public void StoryTypesEachLineAndEndsWithTheTimer()
    {
        LaunchWith(12, 1);
        Do("GameStart", "SelectStage 12", "showTalkDialog 12");
        Assert.False(Shown("itemFrame"));
        Assert.Equal("chara_1", F<UISprite>("character").spriteName);
        // The first NextTalk finishes the typing line at once.
        Do("NextTalk");
        Assert.Equal("最後の部屋だ。", Text("textBoxLB"));
        Do("NextTalk");
        // The second line's character number is -1, and the character is shown gray.
        Assert.Equal(Color.gray, F<UISprite>("character").color);
        Do("wait 2");
        Assert.Equal("時間を計っておこう。", Text("textBoxLB"));
        // The last NextTalk ends the story, hides the text box and starts the timer.
        Do("wait 5", "NextTalk");
        Assert.True(!Shown("textBox") && Shown("itemFrame") && Shown("timeFrame"));
        Do("wait 61");
        // The timer reads 61 seconds as 1:01.
        Assert.Equal("1:01", Text("timeLable"));
    }

    [Fact]
    public void LightToggles()
    {
        Do("SelectStage 1", "OnLight");
        Assert.False(F<Light>("dLight").enabled);
        Do("OnLight");
        Assert.True(F<Light>("dLight").enabled);
    }

    [Fact]
    public void OpeningTheDoorShowsTheClearScreenAndAdvancesProgress()
    {
        Do("SelectStage 1", "OpenDoor");
        Assert.Contains("audioSE plays once doorOpenSE", Said());
        Assert.True(!Shown("itemFrame") && !Shown("moveButtons"));
        // The clear screen appears between 0.7 and 0.8 seconds after the door opens.
        Do("wait 0.7");
        Assert.False(Shown("ClearUI"));
        Do("wait 0.1");
        Assert.True(Shown("ClearUI"));
        Assert.Contains("audioSE plays once clearSE", Said());
        Assert.Equal("Result", Bgm);
        Assert.Equal("EVENT ステージ1 / クリア", GoogleAnalytics.Sent.Last());
        Assert.Equal(2, gm.clearNum);
        // Clearing the highest stage raises clearNum from 1 to 2 and saves it at once.
        Assert.Equal(2, PlayerPrefs.GetInt("PlayerPrefsClearStageNum", 0));
        Assert.True(F<GameObject[]>("plate")[0].activeSelf);
        Assert.Equal(225f, F<UISprite[]>("shadows")[0].transform.localPosition.x);
    }

    [Fact]
    public void ProgressAdvancesOnlyFromTheHighestStageAndStage12EndsWithTheEnding()
    {
        LaunchWith(3, 1);
        Do("GameStart", "SelectStage 1", "OpenDoor", "wait 1");
        Assert.True(Shown("ClearUI"));
        // Replaying a lower stage leaves clearNum at 3.
        Assert.Equal(3, gm.clearNum);
        LaunchWith(12, 1);
        Do("GameStart", "SelectStage 12", "OpenDoor", "wait 1");
        // Stage 12 plays the ending before the clear screen.
        Assert.True(TitleScene.Field<GameObject>(F<OpEd>("oped"), "edScreen").activeSelf);
        Assert.False(Shown("ClearUI"));
        Assert.Equal("Ed", Bgm);
        Do("wait 10");
        // After the 10-second ending, the clear screen follows, and progress reaches 13 with the
        // ending button enabled.
        Assert.True(Shown("ClearUI"));
        Assert.Equal("Result", Bgm);
        Assert.Equal(13, gm.clearNum);
        Assert.True(F<GameObject[]>("plate")[11].activeSelf && F<UIButton>("edBtn").isEnabled);
    }

    [Fact]
    public void GameOverClosesTheDialogAndLeadsOn()
    {
        Do("SelectStage 1", "OnTapItem 0", "GameOverUIShow");
        // Game over also closes an open pickup dialog and clears dialogFlag.
        Assert.True(!Shown("objDialog") && !gm.dialogFlag && Shown("GameOverUI"));
        Assert.Equal("GameOver", Bgm);
        Do("OnGameOverNext");
        Assert.True(!Shown("GameOverUI") && Shown("SelectUI"));
        Assert.Equal("StageSelect", Bgm);
        Do("SelectStage 1", "GameOverUIShow", "OnGameOverTitle");
        Assert.True(!Shown("GameOverUI") && Shown("titleUI") && !Shown("StageUI"));
        Assert.Equal("Title", Bgm);
        Assert.Contains("banner 320x50 shown", Said());
    }

    [Fact]
    public void LeavingAStageUnloadsItAndResetsTheInventory()
    {
        Do("SelectStage 1");
        Pick(0);
        Do("MoveNext", "OnBack");
        Assert.True(Shown("StageUI"));
        Do("wait 1", "OnBack");
        Assert.True(Shown("titleUI") && !Shown("StageUI"));
        Assert.Contains("scene 1 unloaded", Said());
        Assert.True(gm.gimmicks == null);
        Assert.Equal(-1, gm.myItem[0]);
        Assert.Equal("Title", Bgm);
    }

    [Fact]
    public void WatchingTheVideoShowsTheStageHint()
    {
        LaunchWith(3, 1);
        Do("GameStart", "SelectStage 3", "OnHint");
        Assert.True(Shown("ConfirmUI"));
        Do("showConfirm");
        Assert.True(!Shown("ConfirmUI") && Shown("HintUI"));
        Assert.Equal("ステージ3", Text("hintTLB"));
        Assert.Equal("ステージ3のヒント", Text("hintLB"));
        Assert.Equal("EVENT ステージヒント / ヒント3", GoogleAnalytics.Sent.Last());
        Do("hideHint");
        Assert.False(Shown("HintUI"));
    }

    [Fact]
    public void NoVideoOrFailedRewardGivesNoHint()
    {
        Do("SelectStage 1");
        // With no video ready, OnHint skips the confirm screen and has character 3 say the error
        // line instead.
        F<AdfurikunMovieRewardUtility>("movie").prepared = false;
        Do("OnHint", "wait 3");
        Assert.False(Shown("ConfirmUI"));
        Assert.Equal("chara_3", F<UISprite>("character").spriteName);
        Assert.Equal("電波が悪くて動画が再生できないみたい！", Text("textBoxLB"));
        F<AdfurikunMovieRewardUtility>("movie").prepared = true;
        Do("OnHint");
        // A failed reward is sent by hand in the same ArrayList form the ad stub uses.
        gm.gameObject.SendMessage("MovieRewardCallback", new ArrayList { (int)AdfurikunMovieRewardUtility.ADF_MovieStatus.REWARD_FAIL, "hint", "1" });
        Assert.True(!Shown("ConfirmUI") && !Shown("HintUI"));
    }

    [Fact]
    public void EachSoundEffectPlaysOnceOnTheSESource()
    {
        Said();
        foreach (string se in new[] { "TanaSE", "AnswerSE", "NoiseSE", "TvNoiseSE", "ClearSE", "DoorSE", "DoorOpenSE", "MissSE" })
        {
            Do(se);
            // Each method's clip name is the method name with a lowercase first letter, for
            // example TanaSE plays tanaSE.
            Assert.Equal("audioSE plays once " + char.ToLower(se[0]) + se.Substring(1), Said().Trim());
        }
    }

    [Fact]
    public void CurrentBgmIsKeptAndStopStaysPaused()
    {
        Said();
        Do("ChangeBGM Title true");
        // Asking for the track that is already playing prints nothing.
        Assert.Equal("", Said());
        AudioSource bgm = F<AudioSource>("audioBGM");
        // PlayBGM keeps the stop track silent.
        Do("ChangeBGM stop true", "PlayBGM");
        Assert.False(bgm.isPlaying);
        // With false, the clip changes but does not start until PlayBGM.
        Do("ChangeBGM Stage false");
        Assert.True(bgm.clip.name == "Stage" && !bgm.isPlaying);
        Do("PlayBGM");
        Assert.True(bgm.isPlaying);
    }

    [Fact]
    public void InterstitialIsShown()
    {
        Do("ShowInter");
        Assert.Contains("interstitial shown", Said());
    }
}
