/*
 * Plays single rules of challenges, combos, trials, the shop share and the prize timer through
 * host commands, and checks what each rule changes in the scene and in storage. Each test runs on
 * the empty store that the GameTest base sets up. The scores, unlocks and completion flags it
 * asserts therefore come only from the steps it plays.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on.
/// </summary>
public class RuleTests : GameTest {
    [Fact]
    public void ExactMatch_FailsPastTheGoalAndReopensThePopup () {
        PlayChallenge(3);
        Shoot(17);
        Assert.True(UI.gameover.activeInHierarchy);
        // Challenge 3 asks for an exact score. If each perfect counts 2 as in the default game, 17
        // perfects overshoot to 34, which ends the game unsolved, and going back reopens its
        // popup.
        Assert.False(Storage.GetBool("challenge3"));
        Run("call UIController GameplayToChallenges");
        Assert.True(UI.challengeInfo.activeInHierarchy);
        Assert.Equal("challenge 3", UI.challengeInfoNumberText.text);

        Run("call UIController ChallengesToGameplay");
        // The retry starts from 0; 16 perfects (32) and one rim shot (1) land on 33, which
        // completes it.
        Assert.Equal("0", UI.gameplayScoreField.text);
        Shoot(16);
        Shoot(1, false);
        Assert.True(Storage.GetBool("challenge3"));
    }

    [Fact]
    public void OnlyPerfects_AnotherShotFails () {
        PlayChallenge(4);
        Shoot(2);
        Assert.False(UI.gameover.activeInHierarchy);
        Shoot(1, false);
        // Challenge 4 accepts only perfect shots, so the first rim shot ends the game unsolved.
        Assert.True(UI.gameover.activeInHierarchy);
        Assert.False(Storage.GetBool("challenge4"));
    }

    [Fact]
    public void PerfectsInARow_StartAgainAfterAnotherShot () {
        PlayChallenge(12);
        Shoot(4);
        Shoot(1, false);
        // Challenge 12 counts perfects in a row. The rim shot resets the run of 4, so four more
        // are not yet enough, and the fifth completes it.
        Shoot(4);
        Assert.False(UI.gameover.activeInHierarchy);
        Shoot(1);
        Assert.True(Storage.GetBool("challenge12"));
    }

    [Fact]
    public void TimeLimit_FailsAScoreGoalAndCompletesASurvival () {
        PlayChallenge(9);
        Assert.True(UI.gameplayChallengeTimeField.gameObject.activeSelf);
        // Challenge 9's timer counts down from 00:20; once 20.1 seconds have passed, the game is
        // over and the challenge is not stored.
        Assert.Equal("00:20", UI.gameplayChallengeTimeField.text);
        Run("wait 10");
        Assert.Equal("00:10", UI.gameplayChallengeTimeField.text);
        Run("wait 10.1");
        Assert.True(UI.gameover.activeInHierarchy);
        Assert.False(Storage.GetBool("challenge9"));

        Run("call UIController GameplayToChallenges", "call UIController ChallengesToGameplay", "ball Miss");
        Assert.True(UI.gameover.activeInHierarchy);
        // In a challenge, a miss ends the game at once without offering a revive.
        Assert.False(UI.reviveContainer.activeSelf);

        Run("call UIController GameplayToChallenges", "call UIController ChallengesToMenu");
        PlayChallenge(11);
        Run("wait 6");
        // Challenge 11 completes when its time runs out, between 6 and 7 seconds here.
        Assert.False(UI.gameover.activeInHierarchy);
        Run("wait 1");
        Assert.True(Storage.GetBool("challenge11"));
    }

    [Fact]
    public void ChallengeEffects_HoldForTheChallengeOnly () {
        PlayChallenge(6);
        // Challenge 6 starts the ball with its fire texture, challenge 8 at scale 1, and challenge
        // 10 at time scale 1.75, which a miss puts back to 1.
        Assert.Equal("ball1 fire", Game.ball.GetComponent<MeshRenderer>().sharedMaterial.mainTexture.name);
        Run("ball Miss", "call UIController GameplayToChallenges", "call UIController ChallengesToMenu");

        PlayChallenge(8);
        Assert.Equal(1, Game.ball.transform.localScale.x);
        Run("ball Miss", "call UIController GameplayToChallenges", "call UIController ChallengesToMenu");

        PlayChallenge(10);
        Assert.Equal(1.75f, Time.timeScale);
        Run("ball Miss");
        Assert.Equal(1, Time.timeScale);
        Run("call UIController GameplayToChallenges", "call UIController ChallengesToMenu", "call UIController MenuToGameplay");
        // Back in the default game, the ball has scale 2 and its plain texture again.
        Assert.Equal(2, Game.ball.transform.localScale.x);
        Assert.Equal("ball1", Game.ball.GetComponent<MeshRenderer>().sharedMaterial.mainTexture.name);
    }

    [Fact]
    public void ChallengeInfo_NamesGoalTimeAndModifiers () {
        string[] expected = {
            "Score 33 points\n- inverse controls",
            "Score 33 points\n in less than 00:20",
            "Survive for 00:30",
            "Make 5 perfects \nin a row\n- inverse controls",
            "Score exactly \n33 points\n- flipped view",
            "Survive for 00:20\n- bursts only\n- only perfects"
        };
        int[] numbers = { 5, 9, 10, 12, 13, 14 };
        Run("call UIController MenuToChallenges");
        for (int i = 0; i < numbers.Length; i++) {
            Run("click " + numbers[i]);
            Assert.Equal(expected[i], UI.challengeInfoText.text);
        }
        Assert.True(UI.challengeInfoButtonGo.activeSelf);
        Assert.False(UI.challengeInfoButtonUnlock.activeSelf);
        // Opening the info popup with LOCKED_CHALLENGE swaps the go button for the unlock button.
        Run("call UIController OpenInfo LOCKED_CHALLENGE");
        Assert.True(UI.challengeInfoButtonUnlock.activeSelf);
        Assert.False(UI.challengeInfoButtonGo.activeSelf);
    }

    [Fact]
    public void BestScore_IsStoredOnlyWhenBeaten () {
        Run("call UIController MenuToGameplay");
        Shoot(2);
        LoseDefaultGame();
        Run("call UIController GameoverToMenu", "call UIController MenuToGameplay");
        Shoot(1, false);
        LoseDefaultGame();
        // The first game's 4 points stay stored because the second game's 1 point does not beat
        // them.
        Assert.Equal(4, Storage.bestScore);
        Assert.Equal("4", UI.bestScoreText.text);
    }

    [Fact]
    public void Combo_FireAfterThreePerfectsUntilAnotherShot () {
        Run("call UIController MenuToGameplay");
        MeshRenderer renderer = Game.ball.GetComponent<MeshRenderer>();
        Shoot(2);
        Assert.Equal("ball1", renderer.sharedMaterial.mainTexture.name);
        Shoot(1);
        // The third perfect in a row switches the ball to its fire texture and starts both
        // effects. A fourth keeps them, and a rim shot ends the combo.
        Assert.Equal("ball1 fire", renderer.sharedMaterial.mainTexture.name);
        Assert.True(Game.ball.effects[0].isPlaying && Game.ball.effects[1].isPlaying);
        Shoot(1);
        Assert.Equal("ball1 fire", renderer.sharedMaterial.mainTexture.name);
        Shoot(1, false);
        Assert.Equal("ball1", renderer.sharedMaterial.mainTexture.name);
        Assert.False(Game.ball.effects[0].isPlaying || Game.ball.effects[1].isPlaying);
    }

    [Fact]
    public void Trial_GivesTheEquippedItemsBackAfterGameover () {
        Run("call UIController MenuToShop", "call UIController ShopNetsTab", "click net2", "call UIController Try");
        Assert.True(UI.menu.activeInHierarchy);
        Assert.Equal("net2", Game.player.net.GetComponent<MeshRenderer>().sharedMaterial.name);
        // Trying a net shows it on the hoop but leaves the selected net unchanged. The trial net
        // lasts through the next game's gameover and is put back on the return to the menu, which
        // also clears the try state.
        Assert.Equal("net1", UI.shopController.selectedNet.name);

        Run("call UIController MenuToGameplay");
        LoseDefaultGame();
        Assert.Equal("net2", Game.player.net.GetComponent<MeshRenderer>().sharedMaterial.name);
        Run("call UIController GameoverToMenu");
        Assert.Equal("net1", Game.player.net.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.Equal(ShopController.TryAttemptState.NONE, UI.shopController.tryState);
    }

    [Fact]
    public void UnlockedShare_AndLockMarks () {
        // Three of the nine items are unlocked by default. Child 0 of a shop item is its lock
        // mark, hidden for the first ball and shown on the locked second one.
        Assert.Equal(1f / 3, UI.shopController.GetUnlockedPercent(), 5);
        Run("call UIController MenuToShop");
        Transform tab = UI.shopController.ballsTab.transform;
        Assert.False(tab.GetChild(0).GetChild(0).gameObject.activeSelf);
        Assert.True(tab.GetChild(1).GetChild(0).gameObject.activeSelf);

        UnlockAll();
        Run("call UIController ShopToMenu", "call UIController MenuToShop");
        Assert.False(tab.GetChild(1).GetChild(0).gameObject.activeSelf);
        Assert.Equal(1f, UI.shopController.GetUnlockedPercent());
    }

    [Fact]
    public void PrizeTimer_SwitchesTheLaunchButtons () {
        Run("call UIController MenuToPrize", "call PrizeMachineController Launch", "wait 2.1", "call UIController CloseInfo");
        Assert.True(UI.prizeLaunchButtonVideo.activeSelf && UI.prizeTimeNotificationContainer.activeSelf);
        Assert.False(UI.prizeLaunchButton.activeSelf || UI.prizeMachineAttention.activeSelf);
        // After a free launch, a timer counting down from 05:59 blocks the free button, and the
        // video launch takes its place.
        Assert.StartsWith("05:59:", UI.prizeStatusField.text);

        string launched = PlayerPrefs.GetString("prizeLaunchTime");
        Run("call PrizeMachineController Launch", "wait 2.1");
        // A video launch leaves the stored launch time as it was but still unlocks an item: two
        // wins plus three default items give 5 of 9.
        Assert.Equal(launched, PlayerPrefs.GetString("prizeLaunchTime"));
        Assert.Equal(5f / 9, UI.shopController.GetUnlockedPercent(), 5);

        // Moving the stored launch time back seven hours, in UTC ticks, lets the timer expire
        // within one short wait and brings back the free launch and its badge.
        PlayerPrefs.SetString("prizeLaunchTime", System.DateTime.UtcNow.AddHours(-7).Ticks.ToString());
        Run("wait 0.1");
        Assert.True(UI.prizeLaunchButton.activeSelf && UI.prizeMachineAttention.activeSelf);
        Assert.False(UI.prizeLaunchButtonVideo.activeSelf);
    }
}
