/*
 * Create instantiates one copy each of the energy, leaderboard and achievement prefabs, and each
 * call makes new copies.
 */
using UnityEngine;
public class Starter : MonoBehaviour
{
	[SerializeField]
	private Energy			prefabEnergy;

	[SerializeField]
	private Leaderboard 	prefabLeaderboard;		
	
	[SerializeField]
	private AchievementManager 	prefabAchievement;		

	public void Create()
	{
		Instantiate(prefabEnergy);
		Instantiate(prefabLeaderboard);
		Instantiate(prefabAchievement);
	}
}
