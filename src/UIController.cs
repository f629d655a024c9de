/*
 * Drives the game's screen flow and menus: the main menu, gameplay HUD, revive countdown,
 * game-over panel, shop, prize machine, challenges list and a shared info popup. Init must run
 * first: it sets canvas scaling, initializes the shop and challenges controllers, hides every
 * other screen and builds the menu. After that, each transition method such as MenuToShop or
 * GameplayToChallenges switches canvas visibility and player state, then starts the DOTween intro
 * animations for the screen it opens. Shop and prize state flows through shopController and
 * prizeMachine. The info popup reads candidate fields those controllers set beforehand, so callers
 * must fill them before calling OpenInfo.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using unioncom.ad.sdk.ad;

public class UIController : MonoBehaviour {
    /// <summary>
    /// Selects which panel OpenInfo shows and where it reads its data: the item types use the
    /// shop's try candidate or the prize machine's won item, the challenge types use
    /// challengeNumberCandidate, and ALL_UNLOCKED needs no data.
    /// </summary>
    public enum InfoType {LOCKED_ITEM, UNLOCKED_ITEM, LOCKED_CHALLENGE, UNLOCKED_CHALLENGE, ALL_UNLOCKED};

    public GameObject menu;
    public GameObject tutorialFinger;
    public GameObject soundOff;
    public GameObject vibrationOff;
    public GameObject soundButton;
    public GameObject vibrationButton;
    public GameObject settingsButton;
    public GameObject customizationButton;
    public GameObject challengesButton;
    public GameObject prizeMachineButton;
    public GameObject customizationButtonAttention;
    public GameObject challengesButtonAttention;
    public GameObject prizeMachineAttention;
    public GameObject logo;
    public GameObject logoBall;
    public GameObject customizationProgressBar;
    public GameObject challengesProgressBar;

    public Canvas gameplay;
    public Text gameplayScoreField;
    public Text gameplayTemporaryInfoField;
    public Text gameplayChallengeTimeField;
    public GameObject reviveContainer;
    public Text startFromReviveCounter;
    public GameObject reviveButton;
    public Text reviveCounter;
    
    public GameObject gameover;
    public Text bestScoreText;
    public GameObject bestScoreIcon;
    public Sprite instagram;
    public Sprite fb;
    public Image socialIcon;
    public GameObject socialButton;
    public GameObject restartButton;
    public GameObject leaderboardButton;
    public GameObject backToChallengesButton;
    public GameObject backToMenuChallengesButton;
    public ParticleSystem confettiParticles;

    public Canvas shop;
    [HideInInspector]
    public ShopController shopController;
    public GameObject shopBallsTabActive;
    public GameObject shopHoopsTabActive;
    public GameObject shopNetsTabActive;
    public GameObject shopBallsTabAttention;
    public GameObject shopHoopsTabAttention;
    public GameObject shopNetsTabAttention;

    public Canvas info;
    public GameObject shopInfo;
    public Text shopInfoText;
    public GameObject shopInfoModel;
    public GameObject shopInfoButtonTry;
    public GameObject shopInfoButtonEquip;
    public GameObject challengeInfo;
    public Text challengeInfoNumberText;
    public Text challengeInfoText;
    public GameObject challengeInfoButtonUnlock;
    public GameObject challengeInfoButtonGo;
    public GameObject allUnlockedInfo;

    public PrizeMachineController prizeMachine;
    public Canvas prize;
    public GameObject prizeLaunchButton;
    public GameObject prizeLaunchButtonVideo;
    public GameObject prizeTimeNotificationContainer;
    public Text prizeStatusField;
    public GameObject prizeBackButton;

    public Canvas challenges;
    public ChallengesController challengesController;
    public GameObject challengesBackButton;

    /// <summary>
    /// Entry point that must run before any other method, because InitMenu reads progress from
    /// shopController and challengesController, and those are assigned and initialized here.
    /// </summary>
    public void Init () {
        // 0.5625 is 9/16. A screen wider than that, e.g. 1536x2048 = 0.75, makes every canvas
        // match height (matchWidthOrHeight 1), while 1080x1920 = 0.5625 keeps the scene value.
        float aspect = 0.5625f;
        float actualAspect = 1.0f * Screen.width / Screen.height;
        if (actualAspect > aspect) {
            GetComponent<CanvasScaler>().matchWidthOrHeight = 1.0f;
            gameplay.GetComponent<CanvasScaler>().matchWidthOrHeight = 1.0f;
            shop.GetComponent<CanvasScaler>().matchWidthOrHeight = 1.0f;
            challenges.GetComponent<CanvasScaler>().matchWidthOrHeight = 1.0f;
            info.GetComponent<CanvasScaler>().matchWidthOrHeight = 1.0f;
            prize.GetComponent<CanvasScaler>().matchWidthOrHeight = 1.0f;
        }

        challenges.gameObject.SetActive(false);
        challengesController = challenges.GetComponent<ChallengesController>();
        challengesController.Init();

        prizeMachine.gameObject.SetActive(false);

        shopController = shop.GetComponent<ShopController>();
        shopController.Init();
        // Runs after the controllers are initialized, so the info canvas starts hidden whatever
        // state the scene saved it in.
        CloseInfo();
        gameObject.SetActive(true);
        shop.gameObject.SetActive(false);
        prize.gameObject.SetActive(false);
        gameplay.gameObject.SetActive(false);
        gameover.SetActive(false);
        reviveContainer.SetActive(false);
        InitMenu();
    }

    /// <summary>
    /// Rebuilds the menu each time it is shown. It starts a new endless finger tween, so every path
    /// that leaves the menu calls ResetMenu to kill the old one first.
    /// </summary>
    private void InitMenu () {
        menu.SetActive(true);

        ShowUIElement(logo);
        ShowUIElement(settingsButton, 0.5f);
        
        soundButton.SetActive(false);
        vibrationButton.SetActive(false);

        // Resets the finger to x = -100 before the yo-yo tween, so each loop runs -100 to 100 and
        // back instead of starting from wherever the last tween stopped.
        tutorialFinger.transform.localPosition = new Vector2(-100.0f, tutorialFinger.transform.localPosition.y);
        tutorialFinger.transform.DOLocalMoveX(100.0f, 1.0f).SetEase(Ease.InOutQuad).SetLoops(-1, LoopType.Yoyo);
        ShowUIElement(tutorialFinger.transform.parent.gameObject, 1.2f);
        ShowUIElement(customizationButton, 0.6f);
        ShowUIElement(challengesButton, 0.7f);
        ShowUIElement(prizeMachineButton, 0.8f);

        // Passing true only redraws the off icons from saved settings; it does not flip them.
        ChangeSoundButtonState(true);
        ChangeVibrationButtonState(true);

        // The bar scales on x by a 0..1 fraction, e.g. 0.25 unlocked gives a quarter-length bar.
        customizationProgressBar.transform.localScale = new Vector3(shopController.GetUnlockedPercent(), 1.0f, 1.0f);
        challengesProgressBar.transform.localScale = new Vector3(challengesController.GetProgressPercent(), 1.0f, 1.0f);

        // Both flags must be set. They are cleared before the request, so it fires once per
        // approval, not on every return to the menu.
        if (GameController.instance.shouldRequestReview && GameController.instance.reviewRequestApproved) {
            GameController.instance.shouldRequestReview = false;
            GameController.instance.reviewRequestApproved = false;
            NativeReviewRequest.RequestReview();
            challengesButtonAttention.SetActive(true);
        }
    }

    /// <summary>
    /// Opens the prize machine unless every shop item is already unlocked (fraction exactly 1.0).
    /// In that case it shows the all-unlocked popup instead and the menu stays as it is.
    /// </summary>
    public void MenuToPrize () {
        if (shopController.GetUnlockedPercent() == 1.0f) {
            OpenInfo(InfoType.ALL_UNLOCKED);
            return;
        }

        ResetMenu();
        prize.gameObject.SetActive(true);
        gameObject.SetActive(false);
        GameController.instance.player.gameObject.SetActive(false);
        prizeMachine.gameObject.SetActive(true);
        prizeMachine.Init();
        RefreshPrize();
        ShowUIElement(prizeBackButton, 0.5f);
        ShowUIElement(prizeLaunchButton, 0.6f);
        ShowUIElement(prizeLaunchButtonVideo, 0.6f);
        // Pulls the machine to z = -7.5 and tweens it back to 0 with an overshooting ease, so it
        // slides into place.
        Vector3 prizePosition = prizeMachine.transform.position;
        prizePosition.z = -7.5f;
        prizeMachine.transform.position = prizePosition;
        prizeMachine.transform.DOMoveZ(0.0f, 0.5f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Does nothing while a spin is processing, so the buttons do not change mid-spin.
    /// </summary>
    public void RefreshPrize () {
        if (prizeMachine.processing) {
            return;
        }
        // A ready timer means a free launch: show the normal button. Otherwise show the video
        // button and the wait notification.
        bool shouldDisplayNormalButton = prizeMachine.prizeMachineTimer.IsReady();
        if (shouldDisplayNormalButton) {
          prizeLaunchButton.SetActive(true);
          prizeLaunchButtonVideo.SetActive(false);
          prizeTimeNotificationContainer.SetActive(false);
        } else {
          prizeLaunchButton.SetActive(false);
          prizeLaunchButtonVideo.SetActive(true);
          prizeTimeNotificationContainer.SetActive(true);
        }
        // The menu badge lights only when a free launch is ready and something is still left to
        // unlock.
        prizeMachineAttention.SetActive(shouldDisplayNormalButton && shopController.GetUnlockedPercent() < 1.0f);
    }

    public void PrizeToMenu () {
        prize.gameObject.SetActive(false);
        gameObject.SetActive(true);
        GameController.instance.player.gameObject.SetActive(true);
        prizeMachine.gameObject.SetActive(false);
        InitMenu();
    }

    /// <summary>
    /// The tutorial tween is killed before the menu is hidden, and the attention badge is cleared
    /// because the player is now viewing challenges.
    /// </summary>
    public void MenuToChallenges () {
        ResetMenu();
        gameObject.SetActive(false);
        menu.SetActive(false);
        
        challenges.gameObject.SetActive(true);
        GameController.instance.player.gameObject.SetActive(false);
        challengesController.Refresh();
        challengesButtonAttention.SetActive(false);
        ShowUIElement(challengesBackButton, 0.5f);
        // The y = -1000 position is written after Refresh, so this is where the container sits
        // when the screen opens.
        Vector3 challengesContainerPosition = challengesController.container.transform.localPosition;
        challengesContainerPosition.y = -1000.0f;
        challengesController.container.transform.localPosition = challengesContainerPosition;
    }

    /// <summary>
    /// Re-enables the player and moves it aside to 2.0 after InitMenu, as the other menu returns
    /// do.
    /// </summary>
    public void ChallengesToMenu () {
        challenges.gameObject.SetActive(false);

        gameObject.SetActive(true);
        menu.SetActive(true);
        InitMenu();

        GameController.instance.player.gameObject.SetActive(true);
        GameController.instance.player.PutAside(2.0f);
    }

    /// <summary>
    /// Copies the selected ball's material and mesh onto the logo ball. The rotation adds 30
    /// degrees on x to the ball's idle rotation: idle (10, 20, 0) becomes Euler(40, 20, 0).
    /// </summary>
    public void ApplyBallToLogo () {
        logoBall.GetComponent<MeshRenderer>().material = shopController.selectedBall.GetComponent<MeshRenderer>().sharedMaterial;
        logoBall.GetComponent<MeshFilter>().mesh = shopController.selectedBall.GetComponent<MeshFilter>().sharedMesh;
        logoBall.transform.localRotation = Quaternion.Euler(shopController.selectedBall.GetComponent<BallController>().idleRotation - new Vector3(-30, 0, 0));
    }

    /// <summary>
    /// Fills one panel of the shared info canvas and pops it in. All three panels are hidden first,
    /// so only the chosen one stays visible.
    /// </summary>
    public void OpenInfo (InfoType type) {

        info.gameObject.SetActive(true);
        shopInfo.SetActive(false);
        challengeInfo.SetActive(false);
        allUnlockedInfo.SetActive(false);

        // Starts as shopInfo, so infoObject is never null when the pop-in at the end runs.
        GameObject infoObject = shopInfo;

        if (type == InfoType.LOCKED_ITEM || type == InfoType.UNLOCKED_ITEM) {
            infoObject = shopInfo;
            GameObject itemModel = null;
            bool isBall = false, isHoop = false, isNet = false;
            // A locked item previews the shop's try candidate and offers Try. The text points the
            // player to the prize machine.
            if (type == InfoType.LOCKED_ITEM) {
                shopInfoText.text = "available in\nprize machine";
                itemModel = shopController.tryCandidate;
                isBall = shopController.tryCandidateType == ShopController.ItemType.BALL;
                isHoop = shopController.tryCandidateType == ShopController.ItemType.HOOP;
                isNet = shopController.tryCandidateType == ShopController.ItemType.NET;
                shopInfoButtonTry.SetActive(true);
                shopInfoButtonEquip.SetActive(false);
            }
            // An unlocked item previews what the prize machine just awarded and offers Equip. It
            // also lights the customization badge and the matching shop tab badge, which the tab
            // methods clear later.
            if (type == InfoType.UNLOCKED_ITEM) {
                shopInfoText.text = "unlocked!";
                itemModel = prizeMachine.wonItem;
                isBall = prizeMachine.wonItemType == SlotWheelController.SpinResult.BALL;
                isHoop = prizeMachine.wonItemType == SlotWheelController.SpinResult.HOOP;
                isNet = prizeMachine.wonItemType == SlotWheelController.SpinResult.NET;
                shopInfoButtonTry.SetActive(false);
                shopInfoButtonEquip.SetActive(true);

                customizationButtonAttention.SetActive(true);

                if (isBall) {
                    shopBallsTabAttention.SetActive(true);
                }
                if (isHoop) {
                    shopHoopsTabAttention.SetActive(true);
                }
                if (isNet) {
                    shopNetsTabAttention.SetActive(true);
                }
            }
            // itemModel must have a MeshRenderer and a MeshFilter; the preview copies their shared
            // material and mesh.
            shopInfoModel.GetComponent<MeshRenderer>().material = itemModel.GetComponent<MeshRenderer>().sharedMaterial;
            shopInfoModel.GetComponent<MeshFilter>().mesh = itemModel.GetComponent<MeshFilter>().sharedMesh;
            shopInfoModel.GetComponent<MeshRenderer>().sortingOrder = 1;
            // Every preview starts at y = 160. The hoop and net cases then add offsets, e.g. a net
            // ends at (0, 140, -80).
            shopInfoModel.transform.localPosition = Vector3.up * 160.0f;
            if (isBall) {
                shopInfoModel.transform.localRotation = Quaternion.Euler(itemModel.GetComponent<BallController>().idleRotation);
                shopInfoModel.transform.localScale = Vector3.one * 150.0f;
            } else if (isHoop) {
                shopInfoModel.transform.localRotation = Quaternion.Euler(-25.0f, 0.0f, 0.0f);
                shopInfoModel.transform.localScale = Vector3.one * 90.0f;
                shopInfoModel.transform.localPosition += new Vector3(0.0f, 0.0f, -80.0f);
            } else if (isNet) {
                shopInfoModel.transform.localScale = Vector3.one * 70.0f;
                shopInfoModel.transform.localRotation = Quaternion.Euler(0.0f, 90.0f, 0.0f);
                shopInfoModel.transform.localPosition += new Vector3(0.0f, -20.0f, -80.0f);
            }
        } else if (type == InfoType.UNLOCKED_CHALLENGE || type == InfoType.LOCKED_CHALLENGE) {
            infoObject = challengeInfo;
            // challengeNumberCandidate is 1-based: candidate 3 reads challenges[2].
            challengeInfoNumberText.text = "challenge " + challengesController.challengeNumberCandidate;
            ChallengesController.Challenge challenge = challengesController.challenges[challengesController.challengeNumberCandidate - 1];
            bool exactMatch = false;
            bool timeLimit = false;
            string timeLimitString = " in less than ";
            bool flipView = false;
            string effectsText = string.Empty;
            // Builds one bullet line per effect. Inverse controls is listed only if FLIP_VIEW has
            // not already been seen earlier in the array, so the order of effects decides whether
            // both lines show.
            for (int i = 0; i < challenge.effects.Length; i++) {
                ChallengesController.ChallengeEffect challengeEffect = challenge.effects[i];
                if (challengeEffect.type == ChallengesController.ChallengeEffectType.EXACT_MATCH) {
                    exactMatch = true;
                }
                if (challengeEffect.type == ChallengesController.ChallengeEffectType.ONLY_PERFECTS) {
                    effectsText += "\n- only perfects";
                }
                if (challengeEffect.type == ChallengesController.ChallengeEffectType.REVERSED_CONTROLS && !flipView) {
                    effectsText += "\n- inverse controls";
                }
                if (challengeEffect.type == ChallengesController.ChallengeEffectType.ONLY_BURSTS) {
                    effectsText += "\n- bursts only";
                }
                if (challengeEffect.type == ChallengesController.ChallengeEffectType.FLIP_VIEW) {
                    effectsText += "\n- flipped view";
                    flipView = true;
                }
                if (challengeEffect.type == ChallengesController.ChallengeEffectType.SMALL) {
                    effectsText += "\n- tiny";
                }
                // Formats the limit in seconds as "0m:ss": value 90 gives minutes 1 and seconds
                // 30, so the string becomes " in less than 01:30".
                if (challengeEffect.type == ChallengesController.ChallengeEffectType.TIME_LIMIT) {
                    timeLimit = true;
                    int seconds = challengeEffect.value % 60;
                    int minutes = challengeEffect.value / 60;
                    timeLimitString += "0" + minutes + ":" + (seconds < 10 ? "0" : string.Empty) + seconds;
                }
                if (challengeEffect.type == ChallengesController.ChallengeEffectType.SPEED) {
                }
            }
            // Example: goal 50 with exact match and a 90-second limit gives "Score exactly \n50
            // points\n in less than 01:30", followed by the effect lines.
            if (challenge.goal.type == ChallengesController.ChallengeGoalType.SCORE) {
                challengeInfoText.text = string.Format("Score {0}{1} points{2}" + effectsText, exactMatch ? "exactly \n" : string.Empty, challenge.goal.value, timeLimit ? "\n" + timeLimitString : string.Empty);
            } else if (challenge.goal.type == ChallengesController.ChallengeGoalType.PERFECT_SCORE) {
                challengeInfoText.text = string.Format("Make {0} perfects {1}{2}" + effectsText, challenge.goal.value, exactMatch ? "\nin a row" : string.Empty, timeLimit ? timeLimitString : string.Empty);
            } else if (challenge.goal.type == ChallengesController.ChallengeGoalType.SURVIVAL) {
                if (timeLimit) {
                    // The survival text takes the last five characters of the time string, e.g.
                    // "01:30", without the " in less than " prefix.
                    challengeInfoText.text = string.Format("Survive for {0}" + effectsText, timeLimitString.Substring(timeLimitString.Length - 5));
                }
            }
            // A locked challenge offers Unlock and an unlocked one offers Go. The two buttons are
            // never shown together.
            challengeInfoButtonUnlock.SetActive(type == InfoType.LOCKED_CHALLENGE);
            challengeInfoButtonGo.SetActive(type == InfoType.UNLOCKED_CHALLENGE);
        } else if (type == InfoType.ALL_UNLOCKED) {
            infoObject = allUnlockedInfo;
        }

        infoObject.SetActive(true);
        // Pops the panel in from half size to full size in 0.2 s with an overshoot.
        infoObject.transform.localScale = Vector3.one * 0.5f;
        infoObject.transform.DOScale(1.0f, 0.2f).SetEase(Ease.OutBack);
        GameController.instance.soundController.PlayPitch(SoundController.Sounds.STARTUP, 1.5f, 0.5f);
    }

    public void CloseInfo () {
        info.gameObject.SetActive(false);
    }

    /// <summary>
    /// The SpinResult is cast to ItemType by its numeric value, so both enums must keep BALL, HOOP
    /// and NET at matching values.
    /// </summary>
    public void Equip () {
        CloseInfo();
        shopController.Apply(prizeMachine.wonItem.name, (ShopController.ItemType)prizeMachine.wonItemType);
    }

    /// <summary>
    /// The candidate is swapped in only for the Apply call, and then the saved selection is put
    /// back, so the trial look is shown without changing what is equipped.
    /// </summary>
    public void Try () {
        // oldSelection starts as the ball. The hoop and net branches overwrite it with their own
        // slot before swapping.
        GameObject oldSelection = shopController.selectedBall;
        if (shopController.tryCandidateType == ShopController.ItemType.BALL) {
            shopController.selectedBall = shopController.tryCandidate;
            GameController.instance.ApplyBall();
            shopController.selectedBall = oldSelection;
        } else if (shopController.tryCandidateType == ShopController.ItemType.HOOP) {
            oldSelection = shopController.selectedHoop;
            shopController.selectedHoop = shopController.tryCandidate;
            GameController.instance.ApplyHoop();
            shopController.selectedHoop = oldSelection;
        } else if (shopController.tryCandidateType == ShopController.ItemType.NET) {
            oldSelection = shopController.selectedNet;
            shopController.selectedNet = shopController.tryCandidate;
            GameController.instance.ApplyNet();
            shopController.selectedNet = oldSelection;
        }
        // Marks the trial as started. ResetGameover restores the equipped items once the shop sets
        // this to FINISHED.
        shopController.tryState = ShopController.TryAttemptState.STARTED;
        CloseInfo();
        ShopToMenu();
    }

    /// <summary>
    /// Shows the balls tab and clears its badge. The customization button badge is cleared only
    /// when neither of the other tabs still has one.
    /// </summary>
    public void ShopBallsTab() {
        shopController.ballsTab.SetActive(true);
        shopController.hoopsTab.SetActive(false);
        shopController.netsTab.SetActive(false);
        shopBallsTabActive.SetActive(true);
        shopHoopsTabActive.SetActive(false);
        shopNetsTabActive.SetActive(false);
        shopBallsTabAttention.SetActive(false);

        if (!shopHoopsTabAttention.activeSelf && !shopNetsTabAttention.activeSelf) {
            customizationButtonAttention.SetActive(false);
        }
    }

    /// <summary>
    /// Same pattern as ShopBallsTab for hoops: the menu badge stays while the balls or nets badge
    /// is still active.
    /// </summary>
    public void ShopHoopsTab() {
        shopController.ballsTab.SetActive(false);
        shopController.hoopsTab.SetActive(true);
        shopController.netsTab.SetActive(false);
        shopBallsTabActive.SetActive(false);
        shopHoopsTabActive.SetActive(true);
        shopNetsTabActive.SetActive(false);
        shopHoopsTabAttention.SetActive(false);
        if (!shopBallsTabAttention.activeSelf && !shopNetsTabAttention.activeSelf) {
            customizationButtonAttention.SetActive(false);
        }
    }

    /// <summary>
    /// Same pattern for nets: the menu badge stays while the balls or hoops badge is still active.
    /// </summary>
    public void ShopNetsTab() {
        shopController.ballsTab.SetActive(false);
        shopController.hoopsTab.SetActive(false);
        shopController.netsTab.SetActive(true);
        shopBallsTabActive.SetActive(false);
        shopHoopsTabActive.SetActive(false);
        shopNetsTabActive.SetActive(true);
        shopNetsTabAttention.SetActive(false);
        if (!shopBallsTabAttention.activeSelf && !shopHoopsTabAttention.activeSelf) {
            customizationButtonAttention.SetActive(false);
        }
    }

    /// <summary>
    /// Moves the player aside to 11 and switches its camera to orthographic before deactivating it.
    /// ShopToMenu reverses both settings.
    /// </summary>
    public void MenuToShop () {
        gameObject.SetActive(false);
        shop.gameObject.SetActive(true);
        ResetMenu();
        GameController.instance.player.PutAside(11.0f);
        GameController.instance.player.cam.orthographic = true;
        GameController.instance.player.gameObject.SetActive(false);
        ShopBallsTab();
        shopController.RefreshShop();
    }

    public void ShopToMenu () {
        gameObject.SetActive(true);
        shop.gameObject.SetActive(false);
        InitMenu();
        GameController.instance.player.PutAside(2.0f);
        GameController.instance.player.cam.orthographic = false;
        GameController.instance.player.gameObject.SetActive(true);
    }

    /// <summary>
    /// The sound button's active state decides the toggle for both buttons, so they always open and
    /// close together.
    /// </summary>
    public void ToggleSettings () {
        if (soundButton.activeSelf) {
            soundButton.SetActive(false);
            vibrationButton.SetActive(false);
        } else {
            soundButton.SetActive(true);
            vibrationButton.SetActive(true);
            ShowUIElement(soundButton);
            ShowUIElement(vibrationButton, 0.1f);
        }
    }

    /// <summary>
    /// Kills only the tweens on the finger transform, the endless loop started in InitMenu.
    /// </summary>
    private void ResetMenu () {
        DOTween.Kill(tutorialFinger.transform);
    }

    public void MenuToGameplay () {
        KetchappPromo.LockKetchappPromo();
        ResetMenu();
        menu.SetActive(false);
        gameObject.SetActive(false);
        gameplay.gameObject.SetActive(true);
        // Sets the HUD canvas plane distance to 30; ChallengesToGameplay sets the same value.
        gameplay.planeDistance = 30.0f;
        GameController.instance.StartGame(GameController.GameMode.DEFAULT);
    }

    /// <summary>
    /// Runs a 5-second countdown. Ten yo-yo steps of 0.5 s give five trips back to scale 1, and
    /// each trip decrements the number: 5, 4, 3, 2, 1, 0. When the countdown ends, OnComplete goes
    /// to game over.
    /// </summary>
    public void GameplayToRevive () {
        reviveContainer.SetActive(true);
        reviveCounter.text = "5";
        reviveButton.transform.localScale = Vector2.one;
        reviveButton.transform.DOScale(1.2f, 0.5f).SetEase(Ease.InBack).SetLoops(10, LoopType.Yoyo).OnStepComplete(() => {
            // OnStepComplete fires at both ends of the yo-yo. Only the step that returns near
            // scale 1 counts, so each second is counted once.
            if (Mathf.Abs(1.0f - reviveButton.transform.localScale.x) < 0.1f) {
                int number = int.Parse(reviveCounter.text);
                number--;
                reviveCounter.text = number + string.Empty;
                if (number > 0) {
                    // The clock pitch rises as time runs out: 4 plays at 1.1 and 1 plays at 1.4.
                    // No tick plays at 0.
                    GameController.instance.soundController.PlayPitch(SoundController.Sounds.CLOCK, 1.0f + (5 - number) * 0.1f, 1.0f);
                }
            }
        }).OnComplete(() => {
            GameplayToGameover(true);
        }).OnStart(() => {
            GameController.instance.soundController.Play(SoundController.Sounds.CLOCK, 1.0f);
        });
    }

    /// <summary>
    /// The target is whatever scale the object has at call time. The object is shrunk to 0.01 and
    /// tweened back to that scale with an elastic ease after the delay.
    /// </summary>
    public void ShowUIElement (GameObject obj, float delay = 0) {
        Vector3 targetSize = obj.transform.localScale;
        obj.transform.localScale = Vector3.one * 0.01f;
        obj.transform.DOScale(targetSize, 0.5f).SetEase(Ease.OutElastic).SetDelay(delay);
    }

    /// <summary>
    /// Kills the revive tween without completing it, so its OnComplete does not go to game over.
    /// </summary>
    public void ResetRevive () {
        DOTween.Kill(reviveButton.transform);
    }

    /// <summary>
    /// Counts down 3, 2, 1 using the same step check as the revive timer: six yo-yo steps give
    /// three returns. At 0 it restores the score field and resumes play.
    /// </summary>
    public void ReviveToGameplay () {
        reviveContainer.SetActive(false);
        gameplayScoreField.gameObject.SetActive(false);
        startFromReviveCounter.gameObject.SetActive(true);
        startFromReviveCounter.text = "3";
        startFromReviveCounter.transform.localScale = Vector2.one;
        startFromReviveCounter.transform.DOScale(1.2f, 0.5f).SetEase(Ease.InBack).SetLoops(6, LoopType.Yoyo).OnStepComplete(() => {
            if (Mathf.Abs(1.0f - startFromReviveCounter.transform.localScale.x) < 0.1f) {
                // The counter text is parsed back to an int each step, so it must hold only the
                // number written here.
                int number = int.Parse(startFromReviveCounter.text);
                number--;
                startFromReviveCounter.text = number + string.Empty;
                if (number == 0) {
                    startFromReviveCounter.gameObject.SetActive(false);
                    gameplayScoreField.gameObject.SetActive(true);
                    GameController.instance.StartFromRevive();
                }
            }
        });
    }

    /// <summary>
    /// revive is true when the revive timer ran out. The revive container is then hidden, because
    /// Gameover is reached without the player declining.
    /// </summary>
    public void GameplayToGameover (bool revive) {
        GameController.instance.Gameover();
        if (revive) {
            reviveContainer.SetActive(false);
        }
    }

    public void ChallengesToGameplay () {
        GameController.instance.player.gameObject.SetActive(true);
        gameplay.gameObject.SetActive(true);
        gameplay.planeDistance = 30.0f;
        challenges.gameObject.SetActive(false);
        // Closes the challenge info popup the Go button was on before the challenge starts.
        CloseInfo();
        GameController.instance.StartGame(GameController.GameMode.CHALLENGE);
    }

    /// <summary>
    /// ResetGameover runs first so trial items are reverted before the player is reset. A failed
    /// challenge reopens its info popup as unlocked, ready for a retry.
    /// </summary>
    public void GameplayToChallenges() {
        ResetGameover();

        if (challengesController.challengeCandidateCompleted) {
          KetchappPromo.RemoveKetchappSquare();
          gameover.SetActive(false);
        }

        gameplay.gameObject.SetActive(false);

        GameController.instance.player.Reset();
        GameController.instance.ResetGameFromChallenge();
        GameController.instance.player.gameObject.SetActive(false);

        challenges.gameObject.SetActive(true);
        if (!challengesController.challengeCandidateCompleted) {
            OpenInfo(InfoType.UNLOCKED_CHALLENGE);
        }
        challengesController.Refresh();
        ShowUIElement(challengesBackButton, 0.5f);
    }

    public void GameplayToMenuCompletedChallenge() {
    }

    /// <summary>
    /// Challenge mode swaps restart and leaderboard for the two back buttons and hides the best
    /// score. Default mode shows the opposite set.
    /// </summary>
    public void GameplayToGameOverVisual () {
        GameController.instance.soundController.Play(SoundController.Sounds.STARTUP, 0.8f);
        gameObject.SetActive(true);
        gameover.SetActive(true);
        bestScoreText.gameObject.SetActive(true);
        bestScoreText.text = Storage.bestScore + string.Empty;
        bestScoreIcon.SetActive(true);
        RandomizeSocialButtonState();
        ShowUIElement(socialButton, 0.2f);
        GameController.instance.player.PutAside(2.5f);

        if (GameController.instance.gameMode == GameController.GameMode.CHALLENGE) {
            restartButton.SetActive(false);
            leaderboardButton.SetActive(false);
            backToChallengesButton.SetActive(true);
            ShowUIElement(backToChallengesButton, 0.6f);

            backToMenuChallengesButton.SetActive(true);
            ShowUIElement(backToMenuChallengesButton, 0.4f);

            bestScoreIcon.SetActive(false);
            bestScoreText.gameObject.SetActive(false);
        } else {
            restartButton.SetActive(true);
            leaderboardButton.SetActive(true);
            backToChallengesButton.SetActive(false);
            backToMenuChallengesButton.SetActive(false);
            ShowUIElement(restartButton, 0.6f);
            ShowUIElement(leaderboardButton, 0.4f);
        }
    }

    /// <summary>
    /// With refresh false, flips the stored setting between 1 and 0. Either way, the off icon
    /// follows PlayerPrefs "sound" with a default of 1, so it shows only when 0 is stored.
    /// </summary>
    public void ChangeSoundButtonState(bool refresh = false) {
        if (!refresh) {
            Storage.Save("sound", Storage.sound == 1 ? 0 : 1);
        }
        soundOff.SetActive(PlayerPrefs.GetInt("sound", 1) == 0);
    }

    /// <summary>
    /// Same toggle as sound. When the setting changes, Vibrate is called after saving.
    /// </summary>
    public void ChangeVibrationButtonState(bool refresh = false) {
        if (!refresh) {
            Storage.Save("vibration", Storage.vibration == 1 ? 0 : 1);
            GameController.instance.Vibrate();
        }
        vibrationOff.SetActive(PlayerPrefs.GetInt("vibration", 1) == 0);
    }

    public void GameoverToMenu () {
        ResetGameover();
        gameover.SetActive(false);
        gameplay.gameObject.SetActive(false);
        menu.SetActive(true);
        GameController.instance.player.PutAside(2.0f);
        InitMenu();
    }

    /// <summary>
    /// Once a shop trial has finished, reapplies the saved ball, hoop and net selections, which Try
    /// never changed, and clears the trial state.
    /// </summary>
    public void ResetGameover () {
        if (shopController.tryState == ShopController.TryAttemptState.FINISHED) {
            GameController.instance.ApplyBall();
            GameController.instance.ApplyHoop();
            GameController.instance.ApplyNet();
            shopController.tryState = ShopController.TryAttemptState.NONE;
        }
    }

    public void RandomizeSocialButtonState () {
        // Picks Instagram or Facebook with roughly even odds. The Is*Button checks compare against
        // this sprite reference.
        socialIcon.sprite = Random.value > 0.5f ? instagram : fb;
    }

    public bool IsFacebookButton () {
        return socialIcon.sprite == fb;
    }

    public bool IsInstagramButton () {
        return socialIcon.sprite == instagram;
    }
}
