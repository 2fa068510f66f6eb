/*
 * Drives one boss entry in the level list. Its button is shown only while a boss level is
 * available within the boss interval of the current level. The boss level is entered on click, or
 * automatically when the star challenge bypass is on. SetupBossLevelItem must run first, since it
 * stores the player, runner and level and binds every subscription, each disposed with this
 * object.
 */
using UnityEngine;
using Zenject;
using UnityEngine.UI;
using UniRx;
using System;

public class BossLevelItem : MonoBehaviour, LevelObject {
    [SerializeField] GameObject LevelBoss;
    [SerializeField] Button Button;
    [SerializeField] Text BossName;
    [SerializeField] Animator LevelBossItemAnimator;

    PlayerData player;
    LevelRunner levelRunner;

    LevelData level;

    public LevelData GetLevel() => level;

    public void SetupBossLevelItem(LevelData ld, PlayerData p, LevelRunner lr) {
        player = p;
        levelRunner = lr;
        level = ld;

        // The button is active while a boss level is available and this level's number minus the
        // current level number is below BOSS_LEVEL_INTERVAL.
        player.Level.BossLevelAvailable.CombineLatest(player.Level.LevelNumber, (bla, l) => bla && level.Level - l < GameSettings.BOSS_LEVEL_INTERVAL)
            .SubscribeToActive(Button.gameObject)
            .AddTo(this);

        // With the star challenge bypassed, the boss level is entered automatically when it
        // becomes available, without a click.
        Button.OnClickAsObservable().Select(_ => true).Merge(
            player.Level.BossLevelAvailable.Where(available => available && levelRunner.BypassStarChallenge.Value)
       )
            .Subscribe(_ => {
                levelRunner.enterBossLevel();
            })
            .AddTo(this);

        bindBypassBossTrigger();
    }

    public void SetupBossNameAndTexture(string name, Texture tex) {
        BossName.text = name;
        var img = LevelBoss.GetComponent<Image>();
        // Copying the material lets this image take its own texture without changing the material
        // shared by other images.
        var mat = new Material(img.material);
        mat.SetTexture("_MainTex", tex);
        img.material = mat;
    }

    /// <summary>
    /// When a stage transition reaches this item's level with the bypass on, the skip animation
    /// plays and the item is hidden 0.4 seconds later.
    /// </summary>
    void bindBypassBossTrigger() {
        levelRunner.TriggeredStageTransitions
            .Where(p => p.Current.Level == level.Level && levelRunner.BypassStarChallenge.Value)
    .Do(_ => LevelBossItemAnimator.SetTrigger("BossSkip"))
    .Delay(TimeSpan.FromSeconds(0.4f))
    .Subscribe(_ => gameObject.SetActive(false))
    .AddTo(this);
    }
}
