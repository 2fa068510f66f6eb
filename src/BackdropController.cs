/*
 * Switches the scene backdrop between sets of Spine skeletons according to the player's location,
 * tutorial progress, open menus and boss fights. Start combines location, tutorial step and
 * current level data into ResolvedLocation. It then subscribes menu streams that call
 * ActivateLocation for the default, wardrobe-entry and wardrobe-exit cases, and that swap clips
 * for boss fights. ActivateLocation plays each shown skeleton's "_Out" clip, replaces
 * currentAnimations with the skeletons under "BG_" plus the location, and plays their "_In" clip
 * followed by a looping "_Idle". Clips are found only by name suffix, so each skeleton's animation
 * names must follow that convention.
 */
using System.Linq;
using UnityEngine;
using Zenject;
using UniRx;
using Spine.Unity;

public class BackdropController : MonoBehaviour {
    [Inject] PlayerData player;
    [Inject] UIState uiState;
    [Inject] LevelRunner levelRunner;

    [SerializeField] Animator sceneContentAnimator;
    [SerializeField] Animator sceneAgentsAnimator;

    /// <summary>
    /// ActivateLocation compares against and sets this value, and the wardrobe streams read it to
    /// tell whether the wardrobe is showing.
    /// </summary>
    string currentLocation;

    SkeletonAnimation[] currentAnimations = new SkeletonAnimation[0];

    public ReadOnlyReactiveProperty<string> ResolvedLocation;

    void Start() {
        // CombineLatest emits only once all three sources have a value, then re-resolves whenever
        // any of them changes.
        ResolvedLocation = player.Location.CombineLatest(player.TutorialStep, levelRunner.CurrentData, ResolveLocation)
          .ToReadOnlyReactiveProperty();

        // Enter Default
        ResolvedLocation
    .Where(_ => uiState.ParentMenuOpen.Value == Menu.None
     || uiState.ParentMenuOpen.Value == Menu.Agents
     || uiState.ParentMenuOpen.Value == Menu.StorySequence
    )
        .Subscribe(loc => ActivateLocation(loc, true))
            .AddTo(this);

        // Enter Wardrobe
        uiState.ParentMenuOpen
          .Pairwise()
          .Where(p => p.Current == Menu.Wardrobe && (p.Previous == Menu.None || p.Previous == Menu.Agents || currentLocation != "Wardrobe"))
          .Select(_ => "Wardrobe")
          .Subscribe(loc => {
              sceneContentAnimator.SetTrigger("WardrobeEnter");
              ActivateLocation(loc);
          })
      .AddTo(this);

        // Exit Wardrobe
        uiState.ParentMenuOpen
          .Pairwise()
          .Where(p => (p.Current == Menu.None || p.Current == Menu.Agents) && currentLocation == "Wardrobe")
      .Subscribe(_ => {
          sceneContentAnimator.SetTrigger("WardrobeExit");
          ActivateLocation(ResolvedLocation.Value, true);
      })
      .AddTo(this);
        // Boss Activation
        uiState.MenuOpen.Where(m => m == Menu.BossActive).Subscribe(_ => ActivateBossFight()).AddTo(this);
        // Boss Deactivation
        uiState.MenuOpen.Pairwise().Where(p => p.Previous == Menu.BossComplete || p.Previous == Menu.BossLevelFail || (p.Previous == Menu.BossActive && p.Current == Menu.None)).Subscribe(_ => DectivateBossFight()).AddTo(this);
    }

    /// <summary>
    /// Tutorial steps override the stored location: step 1 or below gives
    /// "TutorialCreateCharacter", and steps 2 to 5 give "TutorialNightclubEntrance". From step 6
    /// on, it gives "TutorialLobby" while the level is below 20 and no prestige is done. For
    /// example, step 7 at level 12 with zero prestiges yields "TutorialLobby", while level 20
    /// yields the player's own location.
    /// </summary>
    string ResolveLocation(string location, int tutorialStep, LevelData cd) {
        var resolved = location;

        if (tutorialStep <= 1) {
            resolved = "TutorialCreateCharacter";
        }
        // First Encounter
        else if (tutorialStep > 1 && tutorialStep < 6) {
            resolved = "TutorialNightclubEntrance";
        }
        // Second Encounter
        else if (tutorialStep >= 6 && cd.Level < 20 && player.PrestigesDone.Value == 0) {
            resolved = "TutorialLobby";
        }

        return resolved;
    }

    /// <summary>
    /// Skeletons without a clip ending in "_BossFight" keep whatever they were playing.
    /// </summary>
    void ActivateBossFight() {
        foreach (var sa in currentAnimations) {
            var bossClipName = FindClipWithSuffix(sa, "_BossFight");
            if (bossClipName != null)
                sa.state.SetAnimation(0, bossClipName, true);
        }
    }

    void DectivateBossFight() {
        foreach (var sa in currentAnimations) {
            var idleName = FindIdleClip(sa);
            if (idleName != null)
                sa.state.SetAnimation(0, idleName, true);
        }
    }

    void ActivateLocation(string location, bool agentsEnter = false) {
        // Returning early keeps a repeated location from replaying its out and in clips.
        if (location == currentLocation) return;
        // Play all out animations
        // deactivate animation objects after complete
        if (currentAnimations.Length > 0) {
            foreach (var sa in currentAnimations) {
                var outAnim = FindOutClip(sa);

                // When an out clip ends, the handler checks currentAnimations, which by then holds
                // the new location's skeletons. A skeleton is hidden only if it is not part of
                // that new set, so one shared by both sets stays visible.
                var current = sa;
                var trackEntry = sa.state.SetAnimation(0, outAnim, false);
                trackEntry.Complete += entry => {
                    var isStillActive = currentAnimations.Contains(current);
                    if (!isStillActive)
                        current.gameObject.SetActive(false);
                };
            }
        }

        var hidePreviousImmediately = currentAnimations.Length > 0;
        currentLocation = location;
        // activate new animator objects
        // play animations
        currentAnimations = GetAnimation(location);


        foreach (var sa in currentAnimations) {
            sa.gameObject.SetActive(true);
            var inClip = FindInClip(sa);
            var idleClip = FindIdleClip(sa);

            var te = sa.state.SetAnimation(0, inClip, false);
            // A zero mix duration starts the in clip without blending from the out clip.
            te.mixDuration = 0;
            // The idle loop is queued on the same track to follow the non-looping in clip.
            sa.state.AddAnimation(0, idleClip, true, 0);
            // When nothing was showing before, as on the first activation, the track time jumps to
            // the end of the in clip. The initial backdrop then appears without an entrance
            // animation.
            if (!hidePreviousImmediately) {
                te.TrackTime = te.Animation.Duration;
            }
        }

        // The wardrobe entry calls this without agentsEnter, so the agents animator is triggered
        // only for the default and wardrobe-exit paths.
        if (agentsEnter) {
            sceneAgentsAnimator.SetTrigger("AgentsEnter");
        }
    }

    SkeletonAnimation[] GetAnimation(string location) {
        var tnName = "BG_" + location;
        var bgTransform = transform.Find(tnName);

        // The true argument includes inactive children, which is needed because hidden skeletons
        // are reactivated. Only those whose object name contains the location string are kept.
        return bgTransform.GetComponentsInChildren<SkeletonAnimation>(true).Where(a => a.name.Contains(location)).ToArray();
    }

    string FindInClip(SkeletonAnimation animation) {
        return FindClipWithSuffix(animation, "_In");
    }

    string FindIdleClip(SkeletonAnimation animation) {
        return FindClipWithSuffix(animation, "_Idle");
    }

    string FindOutClip(SkeletonAnimation animation) {
        return FindClipWithSuffix(animation, "_Out");
    }

    string FindClipWithSuffix(SkeletonAnimation animation, string suffix) {
        // Takes the first animation in skeleton data order whose name ends with the suffix, or
        // null when none does.
        return animation.Skeleton.Data.Animations.Select(a => a.Name).Where(a => a.EndsWith(suffix)).FirstOrDefault();
    }
}
