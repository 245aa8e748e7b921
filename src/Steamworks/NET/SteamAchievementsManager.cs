/*
 * Passes game events to Steam user stats and achievements, and does nothing when SteamManager is
 * not initialized. Kills, damage and wins are added up through SetStat. The running total it
 * returns decides which achievement UnlockAchievement grants. Level completion and faction
 * victories map fixed ids and factions straight to achievements. Start requests the current stats
 * once, so later reads see the stored values.
 */
using System;
using Game.World.Players;

namespace Steamworks.NET
{
public class SteamAchievementsManager : MonoBehaviourSingleton<SteamAchievementsManager>
{
	// Start is called before the first frame update
	void Start()
	{
		if (!SteamManager.Initialized) { return; }
		SteamUserStats.RequestCurrentStats();
	}

	/// <summary>
	/// Reads the achievement first and returns if it is already set, so StoreStats is sent only for
	/// a new unlock.
	/// </summary>
	public void UnlockAchievement(Achievments achievement)
	{
		if (!SteamManager.Initialized) { return; }

		SteamUserStats.GetAchievement(achievement.ToString(), out bool ret);
		
		if (ret)
		{
			return;
		}
		
		SteamUserStats.SetAchievement(achievement.ToString());
		SteamUserStats.StoreStats();
	}

	/// <summary>
	/// Adds count to the stored stat, writes the sum back and returns the new total; for example,
	/// stored 4 plus 3 gives 7. Without Steam it returns count unchanged.
	/// </summary>
	public int SetStat(Statistics achievement, int count)
	{
		if (!SteamManager.Initialized) { return count; }
		
		SteamUserStats.GetStat(achievement.ToString(), out int stat);
		
		stat += count;

		SteamUserStats.SetStat(achievement.ToString(), stat);

		return stat;
	}
	
	public float SetStat(Statistics achievement, float count)
	{
		if (!SteamManager.Initialized) { return count; }
		
		SteamUserStats.GetStat(achievement.ToString(), out float stat);
		
		stat += count;

		SteamUserStats.SetStat(achievement.ToString(), stat);

		return stat;
	}

	public void KillUnits(int count)
	{
		count = SetStat(Statistics.STAT_KILL_UNITS, count);

		if (count >= 1)
		{
			UnlockAchievement(Achievments.ACHIEVEMENT_1);
		}
	}

	public void DealDamage(float count)
	{
		count = SetStat(Statistics.STAT_DMG, count);

		if (count >= 9000)
		{
			UnlockAchievement(Achievments.ACHIEVEMENT_2);
		}
	}

	public void CompleteLevel(int levelDataId)
	{
		switch (levelDataId)
		{
			case 12:
				UnlockAchievement(Achievments.ACHIEVEMENT_3);
				break;
			case 16:
				UnlockAchievement(Achievments.ACHIEVEMENT_4);
				break;
			case 19:
				UnlockAchievement(Achievments.ACHIEVEMENT_5);
				break;
		}
	}

	/// <summary>
	/// Achievements fire only when the win total, after this win is added, equals exactly 1, 10,
	/// 100 or 250.
	/// </summary>
	public void WinGame()
	{
		int wins = SetStat(Statistics.STAT_WIN, 1);
		
		switch (wins)
		{
			case 1:
				UnlockAchievement(Achievments.ACHIEVEMENT_13);
				break;
			case 10:
				UnlockAchievement(Achievments.ACHIEVEMENT_14);
				break;
			case 100:
				UnlockAchievement(Achievments.ACHIEVEMENT_15);
				break;
			case 250:
				UnlockAchievement(Achievments.ACHIEVEMENT_16);
				break;
		}
	}

	/// <summary>
	/// Counts the win first, then grants the faction's achievement; Neutral grants none and any
	/// other value throws.
	/// </summary>
	public void WinGame(Fraction fraction)
	{
		WinGame();
		switch (fraction)
		{
			case Fraction.Poland:
				UnlockAchievement(Achievments.ACHIEVEMENT_6);
				break;
			case Fraction.USA:
				UnlockAchievement(Achievments.ACHIEVEMENT_8);
				break;
			case Fraction.Russia:
				UnlockAchievement(Achievments.ACHIEVEMENT_10);
				break;
			case Fraction.Germany:
				UnlockAchievement(Achievments.ACHIEVEMENT_7);
				break;
			case Fraction.China:
				UnlockAchievement(Achievments.ACHIEVEMENT_9);
				break;
			case Fraction.UK:
				UnlockAchievement(Achievments.ACHIEVEMENT_12);
				break;
			case Fraction.Polandball:
				UnlockAchievement(Achievments.ACHIEVEMENT_11);
				break;
			case Fraction.Neutral:
				break;
			default:
				throw new ArgumentOutOfRangeException(nameof(fraction), fraction, null);
		}
	}
}
}
