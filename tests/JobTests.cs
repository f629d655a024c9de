/*
 * Drives the game through the host's command strings from the GameTest base, one Fact per feature
 * as a player reaches it, and checks scene objects, stored values and the captured console log
 * after each step. Most tests begin at the menu that the base constructor's start shows. The few
 * that seed storage first must call Restart so that the stored values are read again. Commands
 * such as "ball Score" or "wait 1" report a ball event or advance time, so each assertion between
 * them sees the state at exactly that point.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test for each job of the game, started the way a player starts it.
/// </summary>
public class JobTests : GameTest {
    [Fact]
    public void Start_ShowsTheMenuWithTheChallengesShopAndStoredItems () {
        // Values saved after the base constructor has already started the game are only picked up
        // once the Restart below starts it again on the stored data.
        Storage.Save("unlockedball2", 1);
        PlayerPrefs.SetString("selectedBALL", "ball2");
        Storage.Save("challenge3", 1);
        Restart();

        Assert.True(UI.menu.activeInHierarchy);
        Assert.False(UI.gameover.activeSelf || UI.gameplay.gameObject.activeSelf || UI.shop.gameObject.activeSelf || UI.info.gameObject.activeSelf
            || UI.prize.gameObject.activeSelf || UI.challenges.gameObject.activeSelf || UI.prizeMachine.gameObject.activeSelf);
        Transform container = UI.challengesController.container.transform;
        int count = UI.challengesController.challenges.Length;
        Assert.Equal(count, container.childCount);
        for (int i = 0; i < count; i++) {
            Assert.Equal((i + 1).ToString(), container.GetChild(i).name);
            Assert.Equal((i + 1).ToString(), container.GetChild(i).GetChild(0).GetComponent<Text>().text);
            // Each challenge button is coloured by sampling the gradient at its index over the
            // count; with, say, 10 challenges the first samples 0 and the last 0.9. The next
            // assertion only requires the two ends to differ.
            Assert.Equal(UI.challengesController.difficultyGradient.Evaluate(1f * i / count), container.GetChild(i).GetComponent<Image>().color);
        }
        Assert.NotEqual(container.GetChild(0).GetComponent<Image>().color, container.GetChild(count - 1).GetComponent<Image>().color);
        Assert.True(Marked(3));
        Assert.Equal(3, UI.shopController.ballsTab.transform.childCount);
        // Three items are unlocked by default (the 1/3 share checked in RuleTests), and ball2 was
        // saved as a fourth, so the bar shows 4 of the 9 items in all.
        Assert.Equal(4f / 9, UI.customizationProgressBar.transform.localScale.x, 5);
        // Only challenge3 was stored, so the bar is one completed challenge over the count.
        Assert.Equal(1f / count, UI.challengesProgressBar.transform.localScale.x, 5);
        Assert.Equal("ball2", Game.ball.defaultTex.name);
        Assert.Equal("ball2", UI.logoBall.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.Equal("hoop1", Game.player.hoop.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.Equal("net1", Game.player.net.GetComponent<MeshRenderer>().sharedMaterial.name);
    }

    [Fact]
    public void Settings_ToggleTheStoredValuesAndTheirIcons () {
        Run("call UIController ToggleSettings");
        Assert.True(UI.soundButton.activeSelf && UI.vibrationButton.activeSelf);
        // Checked right after the toggle: the buttons scale up over time, so the scale lies
        // strictly between 0 and 1 here and reaches 1 after one second.
        Assert.InRange(UI.soundButton.transform.localScale.x, 0.01f, 0.99f);
        Run("wait 1");
        Assert.Equal(1, UI.soundButton.transform.localScale.x, 3);

        Run("call UIController ChangeSoundButtonState", "call UIController ChangeVibrationButtonState");
        // Both toggles store 0. Switching vibration off gives no buzz, and switching it back on
        // vibrates once, which is how the two log checks tell the states apart.
        Assert.Equal(0, Storage.sound);
        Assert.Equal(0, Storage.vibration);
        Assert.True(UI.soundOff.activeSelf && UI.vibrationOff.activeSelf);
        Assert.DoesNotContain("vibrate", Log);
        Run("call UIController ChangeVibrationButtonState");
        Assert.False(UI.vibrationOff.activeSelf);
        Assert.Contains("vibrate", Log);

        Run("call UIController ToggleSettings", "call UIController MenuToGameplay");
        Assert.False(UI.soundButton.activeSelf || UI.vibrationButton.activeSelf);
        // Starting gameplay otherwise logs a throw sound, so no "sound" entry at all shows the
        // stored 0 muting it.
        Assert.DoesNotContain("sound", Log);
    }

    [Fact]
    public void Play_ThrowsBallsAndScores () {
        Run("call UIController MenuToGameplay");
        Assert.Contains("promo locked", Log);
        Assert.True(UI.gameplay.gameObject.activeSelf);
        Assert.False(UI.menu.activeInHierarchy);
        BallController ball = Game.ball;
        Assert.True(ball.gameObject.activeSelf);
        Assert.Contains("sound throw", Log);
        Run("wait 0.1");
        // One frame after the throw, the shadow sits at height -10 and follows the ball only along
        // z.
        Assert.Equal(-10, ball.shadow.position.y);
        Assert.Equal(ball.transform.position.z, ball.shadow.position.z);

        Run("ball Hoop", "ball Hoop", "ball Score");
        // Each rim hit raises the hit-sound pitch by 0.1, so two hits log 1.0 then 1.1. A score
        // after rim hits counts 1 and shows no temporary text.
        Assert.Contains("sound ballHit pitch 1.0", Log);
        Assert.Contains("sound ballHit pitch 1.1", Log);
        Assert.Equal("1", UI.gameplayScoreField.text);
        Assert.Equal(string.Empty, UI.gameplayTemporaryInfoField.text);

        Run("ball Die");
        Assert.True(ball.gameObject.activeSelf);
        // Reaching the floor after a score reactivates and rethrows the ball, hence a second throw
        // sound. The clean score that follows adds 2 and shows "perfect!", so 1 + 2 = 3.
        Assert.Equal(2, Count(Log, "sound throw"));
        Run("ball Score");
        Assert.Equal("3", UI.gameplayScoreField.text);
        Assert.Equal("perfect!", UI.gameplayTemporaryInfoField.text);
    }

    [Fact]
    public void Drag_MovesTheHoopWithinTheThrowRange () {
        Run("call UIController MenuToGameplay", "drag 216");
        // A drag of 216 pixels moves the hoop 2 units, so 108 pixels make one unit; larger drags
        // are clamped at ±2.5.
        Assert.Equal(2, Game.player.transform.position.z, 3);
        Run("drag 1000");
        Assert.Equal(2.5f, Game.player.transform.position.z);
        Run("drag -3000");
        Assert.Equal(-2.5f, Game.player.transform.position.z);

        // A miss followed by 5.5 seconds lets the five-step revive countdown run out and reach
        // gameover.
        Run("ball Miss", "wait 5.5", "call UIController GameoverToMenu");
        PlayChallenge(5);
        Run("drag 108");
        // Challenge 5 has inverse controls, so the same 108 pixels move the hoop to -1 instead of
        // +1.
        Assert.Equal(-1, Game.player.transform.position.z, 3);
    }

    [Fact]
    public void MissAndRevive_CountsDownThenResumesOnce () {
        Run("call UIController MenuToGameplay");
        Shoot(1);
        Run("ball Miss");
        Assert.Contains("vibrate", Log);
        Assert.True(UI.reviveContainer.activeInHierarchy);
        // The revive countdown starts at 5 and steps down once a second, and has logged a clock
        // sound at pitch 1.1 by the time it shows 4.
        Assert.Equal("5", UI.reviveCounter.text);
        Run("wait 1.1");
        Assert.Equal("4", UI.reviveCounter.text);
        Assert.Contains("sound clock pitch 1.1", Log);

        Run("call UIController ResetRevive", "call UIController ReviveToGameplay");
        Assert.False(UI.reviveContainer.activeSelf);
        // Reviving runs a second, three-step countdown before play resumes; once it ends, the
        // score field and the ball are back.
        Assert.Equal("3", UI.startFromReviveCounter.text);
        Run("wait 3.1");
        Assert.False(UI.startFromReviveCounter.gameObject.activeSelf);
        Assert.True(UI.gameplayScoreField.gameObject.activeSelf);
        Assert.True(Game.ball.gameObject.activeSelf);
        Assert.False(UI.gameover.activeInHierarchy);

        Run("ball Miss");
        // Revive is offered once per game, so the second miss goes straight to gameover and keeps
        // the 2 points from the single perfect shot.
        Assert.True(UI.gameover.activeInHierarchy);
        Assert.False(UI.reviveContainer.activeSelf);
        Assert.Equal("2", UI.gameplayScoreField.text);
    }

    [Fact]
    public void Gameover_ShowsTheBestScoreAndGoesBackToTheMenu () {
        Run("call UIController MenuToGameplay");
        Shoot(1);
        LoseDefaultGame();
        Assert.True(UI.gameover.activeInHierarchy);
        // One perfect shot scores 2, which becomes the stored best score on the empty store.
        Assert.Equal(2, Storage.bestScore);
        Assert.Equal("2", UI.bestScoreText.text);
        Assert.True(UI.restartButton.activeSelf && UI.leaderboardButton.activeSelf);
        Assert.False(UI.backToChallengesButton.activeSelf || UI.backToMenuChallengesButton.activeSelf);
        // Exactly one of the two social buttons is shown.
        Assert.NotEqual(UI.IsFacebookButton(), UI.IsInstagramButton());

        Run("call UIController GameoverToMenu");
        Assert.True(UI.menu.activeInHierarchy);
        Assert.False(UI.gameover.activeSelf || UI.gameplay.gameObject.activeSelf);
    }

    [Fact]
    public void Shop_SwitchesTabsEquipsUnlockedItemsAndShowsLockedOnes () {
        Storage.Save("unlockedball2", 1);
        UI.shopHoopsTabAttention.SetActive(true);
        Run("call UIController MenuToShop");
        Assert.True(UI.shop.gameObject.activeSelf && UI.shopController.ballsTab.activeSelf);
        // Opening the shop deactivates the UIController's own object, so the shop is shown without
        // the main UI.
        Assert.False(UI.gameObject.activeSelf);

        Run("click ball2");
        Assert.Equal("ball2", UI.shopController.selectedBall.name);
        Assert.Equal("ball2", PlayerPrefs.GetString("selectedBALL"));
        Assert.Equal("ball2", Game.ball.defaultTex.name);
        Assert.Equal("ball2", UI.logoBall.GetComponent<MeshRenderer>().sharedMaterial.name);
        // Child 1 of each shop item is its selected mark; after equipping, only ball2 has it on.
        Assert.True(UI.shopController.ballsTab.transform.GetChild(1).GetChild(1).gameObject.activeSelf);
        Assert.False(UI.shopController.ballsTab.transform.GetChild(0).GetChild(1).gameObject.activeSelf);

        Run("call UIController ShopHoopsTab");
        Assert.True(UI.shopController.hoopsTab.activeSelf);
        // Switching to the hoops tab clears the attention badge that was forced on above.
        Assert.False(UI.shopController.ballsTab.activeSelf || UI.shopHoopsTabAttention.activeSelf);
        Run("click hoop3");
        Assert.True(UI.info.gameObject.activeSelf && UI.shopInfoButtonTry.activeSelf);
        Assert.Equal("available in\nprize machine", UI.shopInfoText.text);
        Assert.Equal("hoop3", UI.shopInfoModel.GetComponent<MeshRenderer>().sharedMaterial.name);
        // A locked item opens the info popup with a try button and where it can be won, and leaves
        // the equipped hoop unchanged.
        Assert.Equal("hoop1", UI.shopController.selectedHoop.name);

        Run("call UIController CloseInfo", "call UIController ShopToMenu");
        Assert.True(UI.menu.activeInHierarchy);
        Assert.False(UI.shop.gameObject.activeSelf);
    }

    [Fact]
    public void PrizeMachine_UnlocksARandomLockedItemToEquip () {
        Run("call UIController MenuToPrize", "wait 0.6");
        Assert.True(UI.prize.gameObject.activeSelf && UI.prizeMachine.gameObject.activeSelf);
        // After 0.6 seconds the prize machine has moved in to z 0, and only the free launch button
        // shows.
        Assert.Equal(0, UI.prizeMachine.transform.position.z, 3);
        Assert.True(UI.prizeLaunchButton.activeSelf);
        Assert.False(UI.prizeLaunchButtonVideo.activeSelf);

        Run("call PrizeMachineController Launch", "wait 2.1");
        GameObject won = UI.prizeMachine.wonItem;
        // The launch resolves within 2.1 seconds: the won item is unlocked and shown in the info
        // popup with an equip button, and the free launch is replaced by the video one.
        Assert.True(UI.shopController.IsUnlocked(won));
        Assert.Equal("unlocked!", UI.shopInfoText.text);
        Assert.Equal(won.name, UI.shopInfoModel.GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.True(UI.shopInfoButtonEquip.activeSelf && UI.customizationButtonAttention.activeSelf);
        Assert.True(UI.prizeLaunchButtonVideo.activeSelf);

        Run("call UIController Equip");
        Assert.False(UI.info.gameObject.activeSelf);
        ShopController.ItemType type = (ShopController.ItemType)UI.prizeMachine.wonItemType;
        Assert.Contains(won, UI.shopController.GetItems(type));
        // The selected items are indexed by item type in the order ball, hoop, net, so the won
        // item must now be the selection for its own type.
        Assert.Same(won, new GameObject[] { UI.shopController.selectedBall, UI.shopController.selectedHoop, UI.shopController.selectedNet }[(int)type]);

        UnlockAll();
        Run("call UIController PrizeToMenu", "call UIController MenuToPrize");
        // With every item unlocked, opening the prize machine shows a notice instead of the
        // machine.
        Assert.True(UI.allUnlockedInfo.activeInHierarchy);
        Assert.False(UI.prize.gameObject.activeSelf);
    }

    [Fact]
    public void Challenges_PlayWithTheirModifiersAndStoreCompletion () {
        Storage.Save("challenge3", 1);
        Run("call UIController MenuToChallenges");
        Assert.True(UI.challenges.gameObject.activeSelf);
        Assert.True(Marked(3));
        Assert.False(Marked(7));

        Run("click 7");
        Assert.Equal("challenge 7", UI.challengeInfoNumberText.text);
        // The info text gives the goal first, then one modifier per line.
        Assert.Equal("Score 33 points\n- flipped view", UI.challengeInfoText.text);
        Run("call UIController ChallengesToGameplay");
        Assert.False(UI.info.gameObject.activeSelf);
        // The flipped view rotates the camera 180 degrees about z, and reversed controls are also
        // set for this challenge.
        Assert.Equal(180, Game.player.cam.transform.localRotation.eulerAngles.z);
        Assert.True(Game.player.reversedControls);

        // Seventeen perfects reach the 33-point goal. Completion shows gameover with confetti and
        // a way back to the challenges in place of restart, stores the challenge, and resets the
        // camera and controls.
        Shoot(17);
        Assert.True(UI.gameover.activeInHierarchy && UI.backToChallengesButton.activeSelf && UI.confettiParticles.isPlaying);
        Assert.False(UI.restartButton.activeSelf);
        Assert.True(Storage.GetBool("challenge7"));
        Assert.Equal(0, Game.player.cam.transform.localRotation.eulerAngles.z);
        Assert.False(Game.player.reversedControls);

        Run("call UIController GameplayToChallenges");
        Assert.True(Marked(7));
        Assert.False(UI.info.gameObject.activeSelf || UI.gameover.activeSelf);
        Run("call UIController ChallengesToMenu");
        // Challenges 3 and 7 are now stored, so the bar shows 2 over the count.
        Assert.Equal(2f / UI.challengesController.challenges.Length, UI.challengesProgressBar.transform.localScale.x, 5);
    }

    [Fact]
    public void ReviewRequest_AfterABestScoreAndACompletedChallenge () {
        Run("call UIController MenuToGameplay");
        Shoot(1);
        LoseDefaultGame();
        Run("call UIController GameoverToMenu");
        // A new best score on its own logs no request.
        Assert.DoesNotContain("review requested", Log);

        PlayChallenge(11);
        Run("wait 7", "call UIController GameplayToChallenges", "call UIController ChallengesToMenu");
        // Completing a challenge after a best score logs the request once on the way back to the
        // menu, and the later menu trip does not log it again.
        Assert.Equal(1, Count(Log, "review requested"));
        Assert.True(UI.challengesButtonAttention.activeSelf);
        Run("call UIController MenuToChallenges", "call UIController ChallengesToMenu");
        Assert.Equal(1, Count(Log, "review requested"));
    }

    [Fact]
    public void AttentionBadge_WobblesOnlyWhileShown () {
        GameObject badge = UI.customizationButtonAttention;
        badge.SetActive(true);
        Run("wait 0.25");
        float angle = badge.transform.localRotation.eulerAngles.z;
        // While shown, the badge wobbles about z; once it is hidden, its rotation stays fixed over
        // the next half second.
        Assert.InRange(angle, -9, 9);
        badge.SetActive(false);
        angle = badge.transform.localRotation.eulerAngles.z;
        Run("wait 0.5");
        Assert.Equal(angle, badge.transform.localRotation.eulerAngles.z);
    }

    [Fact]
    public void CloseInfo_HidesThePopup () {
        Run("call UIController MenuToChallenges", "click 7");
        Assert.True(UI.info.gameObject.activeSelf);
        Run("call UIController CloseInfo");
        Assert.False(UI.info.gameObject.activeSelf);
    }

    [Fact]
    public void IPhoneXPanelFix_LeavesTheAnchors () {
        RectTransform menu = UI.menu.GetComponent<RectTransform>();
        // At the default screen size the menu keeps its full-stretch anchors from (0, 0) to (1,
        // 1).
        Assert.Equal(new Vector2(0, 0), menu.anchorMin);
        Assert.Equal(Vector2.one, menu.anchorMax);
    }
}
