/*
 * Checks services that other scripts depend on. Settings are saved to a file and read back after
 * the in-memory copy is dropped. Achievements are recorded through Steamworks SteamUserStats and
 * read back by achievement name. Keys are translated with I2 Localization, and names are derived
 * from strings and types.
 */
using System.IO;
using DradariaSettings;
using Game.World.Players;
using Steamworks;
using Steamworks.NET;
using UnityEngine;
using Utils.Extensions;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Services other scripts lean on: settings, achievements and text helpers.
    /// </summary>
    public class ServicesTests : EngineTest
    {
        [Fact]
        public void Settings_PersistAndApply()
        {
            // Reading the settings gives a world speed of 2 and has already written the settings
            // file.
            Assert.Equal(2f, SettingsManager.Settings.GetSpeed("worldSpeed"));
            Assert.True(File.Exists(SettingsFile));
            SettingsManager.Settings.battleSpeed = 3f;
            SettingsManager.Settings.dradariaAudioSettings.musicAudio = 0.25f;
            SettingsManager.Save();
            // Drops the settings in memory, so the next read comes from the file.
            ForgetSettings();

            Assert.Equal(3f, SettingsManager.Settings.GetSpeed("battleSpeed"));
            Assert.Equal(0.25f, SettingsManager.Settings.dradariaAudioSettings.musicAudio);
            // A speed name that is not known gives 1.
            Assert.Equal(1f, SettingsManager.Settings.GetSpeed("other"));
        }

        [Fact]
        public void Achievements_CountStatsAndUnlockAtThresholds()
        {
            SteamAchievementsManager achievements = new GameObject("Steam").AddComponent<SteamAchievementsManager>();

            // 8500 damage is below the threshold for ACHIEVEMENT_2. Another 600, for a total of
            // 9100, passes it.
            achievements.DealDamage(8500);
            Assert.False(Unlocked(Achievments.ACHIEVEMENT_2));
            achievements.DealDamage(600);
            Assert.True(Unlocked(Achievments.ACHIEVEMENT_2));

            achievements.KillUnits(1);
            achievements.CompleteLevel(16);
            achievements.WinGame(Fraction.USA);
            achievements.WinGame(Fraction.Neutral);
            // The win stat counts both games, including the neutral one, giving 2.
            SteamUserStats.GetStat("STAT_WIN", out int wins);
            Assert.Equal(2, wins);
            Assert.True(Unlocked(Achievments.ACHIEVEMENT_1));
            Assert.True(Unlocked(Achievments.ACHIEVEMENT_4));
            Assert.True(Unlocked(Achievments.ACHIEVEMENT_8));
            Assert.True(Unlocked(Achievments.ACHIEVEMENT_13));
            Assert.False(Unlocked(Achievments.ACHIEVEMENT_14));
        }

        [Fact]
        public void Text_TranslatesKeysAndNamesTypes()
        {
            I2.Loc.LocalizationManager.AddTerm("menu/start", "Start");

            Assert.Equal("Start", "menu/start".Translate());
            // A key with no term is returned as it is.
            Assert.Equal("menu/unknown", "menu/unknown".Translate());
            // Splits on capital letters and lowers the later words, but leaves a name that already
            // has spaces unchanged.
            Assert.Equal("Max health", "MaxHealth".ToName());
            Assert.Equal("Max Health", "Max Health".ToName());
            Assert.Equal("ServicesTests", typeof(ServicesTests).ToName());
        }

        private static bool Unlocked(Achievments achievement)
        {
            SteamUserStats.GetAchievement(achievement.ToString(), out bool achieved);
            return achieved;
        }
    }
}
