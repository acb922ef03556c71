/*
 * Tracks the two teams' scores for display. While a game runs, the server copies each faction's
 * score from the game mode into SyncVars every frame, and clients read them through GetScore and
 * GetScorePercent. Awake subscribes handlers to GameStateManager's static events, which show or
 * hide the game-over screen and fade, play UI sounds and reset scores. OnDestroy removes the same
 * handlers.
 */
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel = 1, sendInterval = 0.2f)]
public class ScoreManager : NetworkBehaviour
{
    public static ScoreManager instance;

    [SyncVar]
    public float scoreTeam0;
    [SyncVar]
    public float scoreTeam1;
    [SyncVar]
    public float targetScore;

    public GameObject wonText;
    public GameObject lostText;
    public GameOverScreen gameOverScreen;
    public GameObject gameOverFade;

    int gameType;

    /// <summary>
    /// ServerGameStart sets this to true and GameEnd sets it to false; only the server reads it.
    /// </summary>
    bool updateScore = false;

    void Awake()
    {
        instance = this;

        GameStateManager.OnGameStartServer += ServerGameStart;
        GameStateManager.OnGameStart += LocalGameStart;
        GameStateManager.OnGameClientEnd += GameEnd;
        GameStateManager.OnGameStartSetup += StartSetup;
        GameStateManager.OnCampaignStartSetup += StartSetup;
        GameStateManager.OnRestartGame += Hide;
        GameStateManager.OnShowGameOver += FadeOutAfterGame;
    }

    /// <summary>
    /// The events are static, so without this they would keep calling into a destroyed instance.
    /// </summary>
    private void OnDestroy()
    {
        GameStateManager.OnGameStartServer -= ServerGameStart;
        GameStateManager.OnGameStart -= LocalGameStart;
        GameStateManager.OnGameClientEnd -= GameEnd;
        GameStateManager.OnGameStartSetup -= StartSetup;
        GameStateManager.OnCampaignStartSetup -= StartSetup;
        GameStateManager.OnRestartGame -= Hide;
        GameStateManager.OnShowGameOver -= FadeOutAfterGame;
    }

    void ServerGameStart()
    {
        ResetScores();
        updateScore = true;
    }

    void LocalGameStart()
    {
        gameOverScreen.Hide();
        SoundConfig.instance.PlayUiSound(SoundConfig.Type.GameStart);
    }

    void StartSetup()
    {
        gameOverScreen.Hide();
    }

    void GameEnd()
    {
        // The win and loss branches differ only in the flag passed to GetEndReason and
        // DisplayEndGame. The attacker flag compares the attacking faction with the local player's
        // faction.
        if (GameStateManager.instance.winningFaction == PlayerManager.instance.controllingPlayer.faction)
        {
            string reason = GameMode.GetEndReason(true, GameStateManager.instance.attackerFaction == PlayerManager.instance.controllingPlayer.faction
                    , GameStateManager.instance.gameModeType, GameStateManager.instance.winType);

            // The third argument is false when SceneData has no instance.
            gameOverScreen.DisplayEndGame(true, GameNetworkManager.instance.isLocalGame, SceneData.Instance != null && SceneData.Instance.waitingForBattle, reason);
        }
        else
        {
            string reason = GameMode.GetEndReason(false, GameStateManager.instance.attackerFaction == PlayerManager.instance.controllingPlayer.faction
                    , GameStateManager.instance.gameModeType, GameStateManager.instance.winType);

            gameOverScreen.DisplayEndGame(false, GameNetworkManager.instance.isLocalGame, SceneData.Instance != null && SceneData.Instance.waitingForBattle, reason);
        }


        // Stops the per-frame copying in Update before the scores are cleared.
        updateScore = false;

        ResetScores();
    }

    void ResetScores()
    {
        scoreTeam0 = 0;
        scoreTeam1 = 0;
    }

    void Update()
    {
        if (isServer)
        {
            if (updateScore)
            {
                float newScore = GameStateManager.instance.gameMode.GetScore(0);
                // The score is assigned only when the game mode's value differs from the stored
                // one.
                if (newScore != scoreTeam0)
                {
                    scoreTeam0 = newScore;
                }

                newScore = GameStateManager.instance.gameMode.GetScore(1);
                if (newScore != scoreTeam1)
                {
                    scoreTeam1 = newScore;
                }
            }
        }
    }

    /// <summary>
    /// Any faction other than 0 or 1 gets 0.
    /// </summary>
    public float GetScore(int faction)
    {
        switch (faction)
        {
            case 0:
                return scoreTeam0;
            case 1:
                return scoreTeam1;
        }
        return 0.0f;
    }

    /// <summary>
    /// The ratio is capped at 1; for example, 150 of a 100 target returns 1.
    /// </summary>
    public float GetScorePercent(int faction)
    {
        switch (faction)
        {
            case 0:
                return Mathf.Min(scoreTeam0 / targetScore, 1.0f);
            case 1:
                return Mathf.Min(scoreTeam1 / targetScore, 1.0f);
        }
        return 0.0f;
    }

    public void Hide()
    {
        gameOverScreen.Hide();
        gameOverFade.SetActive(false);
    }

    /// <summary>
    /// The winner flag chooses which text is shown and which sound is played.
    /// </summary>
    void FadeOutAfterGame(bool winner)
    {
        gameOverFade.SetActive(true);

        wonText.SetActive(winner);
        lostText.SetActive(!winner);

        if (winner)
        {
            SoundConfig.instance.PlayUiSound(SoundConfig.Type.GameOverWinner);
        }
        else
        {
            SoundConfig.instance.PlayUiSound(SoundConfig.Type.GameOverLoser);
        }
    }
}
