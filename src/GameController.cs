/*
 * Runs one game at a time. StartGame resets the counters and, for a challenge, turns the chosen
 * challenge's effects into flags and settings; while playing is set, Update respawns a dead ball
 * and counts any time limit down. Score and Miss are called per shot and can end the game through
 * Gameover, which stops the ball, undoes the speed, camera flip and reversed controls, and records
 * a best score or a completed challenge. Start calls UI.Init and then applies the stored ball,
 * hoop and net, so the UI and shop must already be wired; the shop and prize machine reach this
 * controller through the static instance set in Awake.
 */
using UnityEngine;

/// <summary>
/// The game's root: starts the UI, throws the balls while a game runs, keeps the score and the
/// combo, and applies a challenge's goal and effects until the game is over.
/// </summary>
public class GameController : MonoBehaviour {
    public enum GameComboState {NONE, FIRE};
    public enum GameMode {DEFAULT, CHALLENGE};

    public static GameController instance;

    public PlayerController player;
    public SoundController soundController;
    public UIController UI;
    public BallController ball;

    [HideInInspector]
    public GameMode gameMode;
    [HideInInspector]
    public bool shouldRequestReview;
    [HideInInspector]
    public bool reviewRequestApproved;

    /// <summary>
    /// playing gates Update; reviveUsed allows one revive per default game; challengeCompleted is
    /// decided as shots land and read at Gameover.
    /// </summary>
    private bool playing, reviveUsed, challengeCompleted;
    private int score, perfects, perfectsInRow;
    private GameComboState combo;
    private ChallengesController.Challenge challenge;
    /// <summary>
    /// These effect flags are set by ApplyEffect and cleared at each StartGame.
    /// </summary>
    private bool exactMatch, onlyPerfects, onlyBursts, small, timeLimit;
    private float timeLeft;
    /// <summary>
    /// Taken at Start, this rotation is both what Gameover restores and the base that FLIP_VIEW
    /// turns from.
    /// </summary>
    private Quaternion camRotation;

    void Awake () {
        instance = this;
    }

    void Start () {
        // Read here, before any FLIP_VIEW can have changed the camera.
        camRotation = player.cam.transform.localRotation;
        UI.Init();
        ApplyBall();
        ApplyHoop();
        ApplyNet();
    }

    void Update () {
        if (!playing) {
            return;
        }
        if (ball.dead) {
            // With ONLY_BURSTS every ball is thrown on FIRE, whatever the combo.
            ball.Spawn(onlyBursts ? GameComboState.FIRE : combo);
            // With SMALL set, each respawned ball gets unit scale.
            if (small) {
                ball.transform.localScale = Vector3.one;
            }
        }
        if (timeLimit) {
            // Time.deltaTime is scaled, so a SPEED effect speeds the clock up too: at timeScale
            // 1.5 it drops 1.5 s per real second.
            timeLeft -= Time.deltaTime;
            ShowTimeLeft();
            // Running out of time completes a survival and fails any other goal.
            if (timeLeft <= 0) {
                challengeCompleted = challenge.goal.type == ChallengesController.ChallengeGoalType.SURVIVAL;
                Gameover();
            }
        }
    }

    public void StartGame (GameMode mode) {
        gameMode = mode;
        // Everything is reset before the effects are applied, so the only effects in force are
        // those of this challenge.
        score = perfects = perfectsInRow = 0;
        UI.gameplayScoreField.text = "0";
        UI.gameplayTemporaryInfoField.text = string.Empty;
        combo = GameComboState.NONE;
        reviveUsed = challengeCompleted = false;
        exactMatch = onlyPerfects = onlyBursts = small = timeLimit = false;
        // player.Reset clears reversed controls, which REVERSED_CONTROLS may set again below.
        player.Reset();
        if (mode == GameMode.CHALLENGE) {
            // challengeNumberCandidate counts from 1, so challenge 1 is index 0.
            challenge = UI.challengesController.challenges[UI.challengesController.challengeNumberCandidate - 1];
            foreach (ChallengesController.ChallengeEffect effect in challenge.effects) {
                ApplyEffect(effect);
            }
        }
        // The time field is shown only if a TIME_LIMIT effect was applied.
        UI.gameplayChallengeTimeField.gameObject.SetActive(timeLimit);
        playing = true;
    }

    private void ApplyEffect (ChallengesController.ChallengeEffect effect) {
        switch (effect.type) {
            case ChallengesController.ChallengeEffectType.REVERSED_CONTROLS:
                player.reversedControls = true;
                break;
            case ChallengesController.ChallengeEffectType.TIME_LIMIT:
                timeLimit = true;
                timeLeft = effect.value;
                ShowTimeLeft();
                break;
            case ChallengesController.ChallengeEffectType.ONLY_PERFECTS:
                onlyPerfects = true;
                break;
            case ChallengesController.ChallengeEffectType.EXACT_MATCH:
                exactMatch = true;
                break;
            case ChallengesController.ChallengeEffectType.SMALL:
                small = true;
                break;
            case ChallengesController.ChallengeEffectType.ONLY_BURSTS:
                onlyBursts = true;
                break;
            case ChallengesController.ChallengeEffectType.SPEED:
                // Each step of value adds a quarter: value 2 gives a timeScale of 1.5, and
                // Gameover sets it back to 1.
                Time.timeScale = 1.0f + 0.25f * effect.value;
                break;
            case ChallengesController.ChallengeEffectType.FLIP_VIEW:
                // Adds 180 degrees of roll to the rotation saved at Start rather than to the
                // current one, so applying it twice does not turn the view back.
                player.cam.transform.localRotation = Quaternion.Euler(camRotation.eulerAngles + new Vector3(0.0f, 0.0f, 180.0f));
                break;
        }
    }

    private void ShowTimeLeft () {
        // Rounds up and never goes below zero: 61.2 s shows 01:02, and -0.5 s shows 00:00.
        int seconds = Mathf.CeilToInt(timeLeft > 0.0f ? timeLeft : 0.0f);
        UI.gameplayChallengeTimeField.text = (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");
    }

    /// <summary>
    /// A perfect scores 2, any other shot 1. Three perfects in a row throw the next balls on FIRE.
    /// </summary>
    public void Score (bool perfect) {
        score += perfect ? 2 : 1;
        UI.gameplayScoreField.text = score + string.Empty;
        UI.gameplayTemporaryInfoField.text = perfect ? "perfect!" : string.Empty;
        if (perfect) {
            perfects++;
            perfectsInRow++;
        } else {
            perfectsInRow = 0;
        }
        // A single non-perfect shot drops FIRE at once, while a fourth or later perfect in a row
        // keeps it.
        combo = perfectsInRow >= 3 ? GameComboState.FIRE : GameComboState.NONE;

        if (gameMode != GameMode.CHALLENGE) {
            return;
        }
        // Under ONLY_PERFECTS, any ordinary shot fails the challenge.
        bool failed = onlyPerfects && !perfect;
        if (challenge.goal.type == ChallengesController.ChallengeGoalType.SCORE) {
            // With EXACT_MATCH a score goal must be hit exactly: with a goal of 10, a perfect at 9
            // gives 11, which fails; without EXACT_MATCH, 11 completes it.
            challengeCompleted = exactMatch ? score == challenge.goal.value : score >= challenge.goal.value;
            failed |= exactMatch && score > challenge.goal.value;
        } else if (challenge.goal.type == ChallengesController.ChallengeGoalType.PERFECT_SCORE) {
            // With EXACT_MATCH only the current streak counts toward a perfect-score goal,
            // otherwise every perfect of the game does; other goal types leave challengeCompleted
            // unchanged here.
            challengeCompleted = (exactMatch ? perfectsInRow : perfects) >= challenge.goal.value;
        }
        // Failure overrides completion, and either one ends the game on this shot.
        challengeCompleted &= !failed;
        if (challengeCompleted || failed) {
            Gameover();
        }
    }

    /// <summary>
    /// The first miss of a default game offers the revive; any other miss ends the game.
    /// </summary>
    public void Miss (Vector3 position, bool flag) {
        // Stop clears playing, so Update neither respawns the ball nor counts time until
        // StartFromRevive or StartGame.
        Stop();
        Vibrate();
        // A challenge game never offers a revive.
        if (gameMode == GameMode.DEFAULT && !reviveUsed) {
            reviveUsed = true;
            UI.GameplayToRevive();
        } else {
            Gameover();
        }
    }

    public void StartFromRevive () {
        // A revive keeps the score but drops the streak and FIRE.
        combo = GameComboState.NONE;
        perfectsInRow = 0;
        playing = true;
    }

    private void Stop () {
        playing = false;
        ball.Idle();
    }

    public void Gameover () {
        Stop();
        // Undoes the effects that outlive their flags: the speed, the camera flip and the reversed
        // controls.
        Time.timeScale = 1.0f;
        player.cam.transform.localRotation = camRotation;
        player.reversedControls = false;

        // The best score is only kept for default games.
        if (gameMode == GameMode.DEFAULT && score > Storage.bestScore) {
            Storage.Save("bestScore", score);
            shouldRequestReview = true;
        }
        // A try that was started ends with this game.
        if (UI.shopController.tryState == ShopController.TryAttemptState.STARTED) {
            UI.shopController.tryState = ShopController.TryAttemptState.FINISHED;
        }
        if (gameMode == GameMode.CHALLENGE && challengeCompleted) {
            // Challenge n is stored as completed under the key challenge plus n, such as
            // challenge3.
            Storage.Save("challenge" + UI.challengesController.challengeNumberCandidate, 1);
            UI.challengesController.challengeCandidateCompleted = true;
            reviewRequestApproved = true;
            UI.confettiParticles.Play();
        }
        UI.GameplayToGameOverVisual();
    }

    public void ResetGameFromChallenge () {
        UI.gameplayScoreField.text = "0";
        UI.gameplayTemporaryInfoField.text = string.Empty;
        UI.gameplayChallengeTimeField.text = string.Empty;
        UI.gameplayChallengeTimeField.gameObject.SetActive(false);
    }

    /// <summary>
    /// The ball in play takes the selected ball's mesh and textures; BallController puts the
    /// texture on at its next throw.
    /// </summary>
    public void ApplyBall () {
        GameObject selected = UI.shopController.selectedBall;
        BallController selectedBall = selected.GetComponent<BallController>();
        // Only the mesh is taken from the shop ball; its textures come from the BallController on
        // that shop ball.
        ball.GetComponent<MeshFilter>().mesh = selected.GetComponent<MeshFilter>().sharedMesh;
        ball.defaultTex = selectedBall.defaultTex;
        ball.fireTex = selectedBall.fireTex;
        ball.idleRotation = selectedBall.idleRotation;
        UI.ApplyBallToLogo();
    }

    public void ApplyHoop () {
        ApplyModel(UI.shopController.selectedHoop, player.hoop);
    }

    public void ApplyNet () {
        ApplyModel(UI.shopController.selectedNet, player.net);
    }

    private void ApplyModel (GameObject selected, GameObject target) {
        // The material and mesh are shared with the shop model, so the hoop and net show the
        // selected item.
        target.GetComponent<MeshRenderer>().sharedMaterial = selected.GetComponent<MeshRenderer>().sharedMaterial;
        target.GetComponent<MeshFilter>().sharedMesh = selected.GetComponent<MeshFilter>().sharedMesh;
    }

    public void Vibrate () {
        // Vibrates only when the stored setting is 1.
        if (Storage.vibration == 1) {
            Handheld.Vibrate();
        }
    }
}
