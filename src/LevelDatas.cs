using System;
using System.Collections.Generic;
using Big;

/// <summary>
/// The levels, made on demand: every BOSS_LEVEL_INTERVAL-th is a boss. A stage takes
/// LikeGradient x level^LikeExponent + LikeIntersect likes, at least MINIMUM_LIKES; a boss stage
/// BossLevelLikeReqMultiplier times that.
/// </summary>
public class LevelDatas {
    public const double MINIMUM_LIKES = 100;

    private readonly GameSettings settings;
    private readonly Dictionary<long, LevelData> levels = new Dictionary<long, LevelData>();

    public LevelDatas(GameSettings settings) {
        this.settings = settings;
    }

    public LevelData Data(long level) {
        LevelData data;
        if (!levels.TryGetValue(level, out data)) {
            bool boss = level % GameSettings.BOSS_LEVEL_INTERVAL == 0;
            BigDouble likes = new BigDouble(Math.Max(MINIMUM_LIKES, settings.LikeGradient * Math.Pow(level, settings.LikeExponent) + settings.LikeIntersect));
            data = new LevelData(level, boss ? LevelType.boss : LevelType.level, boss ? likes * settings.BossLevelLikeReqMultiplier : likes);
            levels[level] = data;
        }
        return data;
    }

    public LevelData next(long level) {
        return Data(level + 1);
    }
}
