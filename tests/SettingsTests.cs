/*
 * Checks that GameSettings.JSONToSettings takes each key present in the JSON over the given
 * defaults and keeps the default for each absent key, including how object-valued keys become
 * lists. BigNumberTests covers BigDouble arithmetic beyond the double range and BigString's suffix
 * formatting.
 */
using System.Collections.Generic;
using Big;
using Xunit;

public class SettingsTests
{
    [Fact]
    public void PresentKeysOverrideAndAbsentKeysComeFromTheDefaults()
    {
        var defaults = new GameSettings { DebugBuild = true, CatDuration = 7, DisplayedFriendLeaderboardEntries = 9, Segments = new List<string> { "whales" } };
        var settings = GameSettings.JSONToSettings(new JSONObject(@"{
            ""DebugBuild"": false, ""CatRewardMaxFollowers"": 300, ""CoinUpgradeInitialCost"": 2e120,
            ""DisplayedGlobalLeaderboardEntries"": 3, ""TimeServiceUrl"": ""http://localhost/time"",
            ""Segments"": { ""new"": 1, ""payer"": 2 }, ""XPromotedApps"": { ""ZA"": ""store"" },
            ""SkillDurations"": [ 1, 2, 3, 4 ], ""SkillTapMultipliers"": [ 2.5, 3 ] }"), defaults);

        Assert.False(settings.IsDebug);
        Assert.Equal(300, settings.CatRewardMaxFollowers);
        // The value is compared as a BigDouble built by multiplication rather than as a double
        // literal.
        Assert.True(settings.CoinUpgradeInitialCost > new BigDouble(1e119) * 10);
        Assert.Equal(3, settings.DisplayedGlobalLeaderboardEntries);
        // The TimeServiceUrl key is read back through ITimeServiceUrl.
        Assert.Equal("http://localhost/time", settings.ITimeServiceUrl);
        // An object-valued key becomes the list of its keys in order, and its values are not kept.
        Assert.Equal(new[] { "new", "payer" }, settings.Segments);
        Assert.Equal(new[] { "ZA" }, settings.XPromotedApps);
        Assert.Equal(new[] { 1, 2, 3, 4 }, settings.SkillDurations);
        Assert.Equal(new[] { 2.5f, 3f }, settings.SkillTapMultipliers);
        // Keys missing from the JSON keep the values given in defaults.
        Assert.Equal(7, settings.CatDuration);
        Assert.Equal(9, settings.DisplayedFriendLeaderboardEntries);
    }

    [Fact]
    public void AnEmptyDocumentGivesEveryDefault()
    {
        var defaults = new GameSettings { DebugBuild = true, TimeServiceUrl = "t", SkillCooldowns = new List<int> { 1 }, InitialCoinsAfterPrestige = 5 };
        var settings = GameSettings.JSONToSettings(new JSONObject("{}"), defaults);
        // Reflection compares every public instance field except IdleCoinMultiplier.
        foreach (var field in typeof(GameSettings).GetFields())
            if (field.Name != "IdleCoinMultiplier" && !field.IsStatic)
                Assert.Equal(field.GetValue(defaults), field.GetValue(settings));
        Assert.Equal("0.1", settings.MinimumSupportedVersion);
    }
}

public class BigNumberTests
{
    [Fact]
    public void ArithmeticAndComparisonsPassTheRangeOfDouble()
    {
        // This is 1e600, beyond the largest double.
        BigDouble huge = new BigDouble(1e300) * new BigDouble(1e300);
        Assert.True(huge > new BigDouble(1e308));
        Assert.Equal(new BigDouble(1e300), huge / new BigDouble(1e300));
        // Adding 1 is lost at this magnitude.
        Assert.Equal(huge, huge + 1);
        Assert.Equal(BigDouble.Zero, huge - huge);
        Assert.True(new BigDouble(-2) < 1);
        Assert.Equal(new BigDouble(3), BigDouble.Min(3, huge));
        // Floor(2) truncates 12.3456 to 12.34.
        Assert.Equal(12.34, new BigDouble(12.3456).Floor(2).ToDouble(), 9);
        // Values beyond the int range come back as int.MaxValue.
        Assert.Equal(int.MaxValue, huge.ToInt());
    }

    [Fact]
    public void BigStringShortensWithSuffixes()
    {
        // Values under 1000 keep their digits. From there, K, M and T mark each factor of 1000,
        // then letter pairs start at aa for 1e15, so 1e19 is 10ab. Trailing zeros are dropped, as
        // in "1T".
        Assert.Equal("999.5", BigString.ToString(999.5, 2));
        Assert.Equal("1.23K", BigString.ToString(1234, 2));
        Assert.Equal("45.6M", BigString.ToString(45.6e6, 1));
        Assert.Equal("1T", BigString.ToString(1e12, 2));
        Assert.Equal("1aa", BigString.ToString(1e15, 2));
        Assert.Equal("10ab", BigString.ToString(1e19, 2));
    }
}
