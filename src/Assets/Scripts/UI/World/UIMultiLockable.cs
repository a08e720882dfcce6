using UnityEngine;

/// <summary>
/// This class uses multiple game object for each state
/// </summary>
public class UIMultiLockable : UILockable
{
	[Header("Contents")]
	[SerializeField]
	private GameObject[] lockedContents;
	[SerializeField]
	private GameObject[] unlockedContens;

	/// <summary>
	/// An object in both lists ends in the unlocked-side state, since that loop runs last.
	/// </summary>
	public override void SetLock(bool isLocked)
	{
		for (int i = 0; i < lockedContents.Length; i++)
		{ lockedContents[i].SetActive(isLocked); }

		for (int i = 0; i < unlockedContens.Length; i++)
		{ unlockedContens[i].SetActive(!isLocked); }
	}
}
