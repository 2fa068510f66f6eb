/*
 * Registers the scene's dependencies with the Zenject container: the serialized settings and root
 * object as instances, a PlayerData created at bind time, and the remaining services as single
 * shared instances.
 */
using UnityEngine;
using Zenject;

/// <summary>
/// Binds the game's settings, profile, scene root and services for the scene.
/// </summary>
public class GameInstaller : MonoInstaller
{
    [SerializeField] private GameObject root;
    public GameSettings settings = new GameSettings();

    public override void InstallBindings()
    {
        Container.Bind<GameSettings>().FromInstance(settings).AsSingle();
        Container.Bind<TimeService>().AsSingle();
        // Resolving TimeService here needs its binding above; the profile starts from the ticks
        // read at install time.
        Container.Bind<PlayerData>().FromInstance(new PlayerData(Container.Resolve<TimeService>().NowTicks())).AsSingle();
        // Consumers inject the root by the "Root" id.
        Container.Bind<GameObject>().WithId("Root").FromInstance(root).AsSingle();
        Container.Bind<GameInstantiator>().AsSingle();
        Container.Bind<UIState>().AsSingle();
        Container.Bind<LocalizationService>().AsSingle();
        Container.Bind<ApplicationStateService>().AsSingle();
        // BindInterfacesAndSelfTo also binds a type's interfaces, so Zenject runs Initialize on
        // the IInitializable ones, such as GameService, FrameRateService and LevelRunner; types
        // bound with Bind alone are reachable only by their own type.
        Container.BindInterfacesAndSelfTo<GameService>().AsSingle();
        Container.BindInterfacesAndSelfTo<TappingService>().AsSingle();
        Container.BindInterfacesAndSelfTo<FrameRateService>().AsSingle();
        Container.BindInterfacesAndSelfTo<OnlineOnlySessionService>().AsSingle();
        Container.Bind<FacebookService>().AsSingle();
        Container.Bind<SocialPlatformService>().AsSingle();
        Container.Bind<FollowersLeaderboardService>().AsSingle();
        Container.Bind<RewardService>().AsSingle();
        Container.Bind<SkillRunner>().AsSingle();
        Container.Bind<TutorialService>().AsSingle();
        Container.Bind<AvatarRenderService>().AsSingle();
        Container.BindInterfacesAndSelfTo<LevelRunner>().AsSingle();
        Container.BindInterfacesAndSelfTo<BossRunner>().AsSingle();
        Container.BindInterfacesAndSelfTo<IAPService>().AsSingle();
        Container.Bind<AvatarAssetManager>().AsSingle();
        Container.Bind<ClothStarsService>().AsSingle();
        Container.BindInterfacesAndSelfTo<OfferService>().AsSingle();
    }
}
