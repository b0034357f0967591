// Stand-in for the Steam achievement service: records the achievement ids it is given and reaches nothing.
using System.Collections.Generic;

public class SteamGameInterface
{
	private static SteamGameInterface s_Instance = new SteamGameInterface();

	private List<string> m_UnlockedAchievementList = new List<string>();

	//------------------------------------------------------------------------//
	public static SteamGameInterface GetInstance()
	{
		return s_Instance;
	}

	//------------------------------------------------------------------------//
	public void UnlockAchievement(string _id)
	{
		m_UnlockedAchievementList.Add(_id);
	}

	//------------------------------------------------------------------------//
	public List<string> GetUnlockedAchievements()
	{
		return m_UnlockedAchievementList;
	}
}
