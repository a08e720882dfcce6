/*
 * Builds a level picker with one panel per world, stacked 800 units apart, and one button per
 * level inside each panel; clicking a button loads the game scene with that level. Start sizes the
 * content for all worlds, clones the prefabs and gives each button the world id and level info.
 * Those two values come back as the click parameters.
 */
using UnityEngine;
using UnityEngine.UI;

public class DevLevelSelection : MonoBehaviour
{
	[SerializeField][Header("Prefabs")] private GameObject worldPrefab;
	[SerializeField] private GameObject levelPrefab;

	[SerializeField][Header("Content")] private RectTransform contentTransform;

	
	private void Start()
	{
		Data.WorldList worlds = DataStorage.Worlds;

		// Height is 800 per world, matching the vertical offset given to each world panel below;
		// width is fixed at 1920.
		contentTransform.sizeDelta = new Vector2(1920, worlds.Count * 800f);

		for(int i = 0; i < worlds.Count; i++)
		{
			Data.World world = worlds.GetAt(i);

			GameObject worldObj = Instantiate(worldPrefab);
			worldObj.transform.SetParent(contentTransform);
			worldObj.GetComponent<RectTransform>().localScale = Vector3.one;
			worldObj.transform.localPosition = new Vector3(0f, -i * 800f, 0f);

			Text worldText = worldObj.GetComponentInChildren<Text>();
			worldText.text = "World #" + world.Id;

			for(int j = 0; j < world.Count; j++)
			{
				Data.LevelInfo levelInfo = world.GetAt(j);

				GameObject levelObj = Instantiate(levelPrefab);
				// Level buttons go under the world clone's child "Container", which the world
				// prefab must have.
				levelObj.transform.SetParent(worldObj.transform.FindChild("Container"));
				levelObj.GetComponent<RectTransform>().localScale = Vector3.one;

				UIButton button = levelObj.GetComponent<UIButton>();
				button.text = levelInfo.Id.ToString();
				// OnLevelClicked accepts only these two values, an int and then a Data.LevelInfo.
				button.SetParameters(world.Id, levelInfo);
				
				button.onClicked += OnLevelClicked;
			}
		}
		
		// The templates are hidden only after all clones are made.
		worldPrefab.gameObject.SetActive(false);
		levelPrefab.gameObject.SetActive(false);
	}

	private void OnLevelClicked(params object[] objs)
	{
		// Clicks with the wrong parameter count, or any click during a scene load, are ignored, so
		// a second click cannot start another load.
		if(objs.Length != 2 || MonoSingleton<SceneChanger>.Instance.IsLoading)
			return;

		if(objs[0] is int && objs[1] is Data.LevelInfo)
		{
			LoadLevel((int)objs[0], (Data.LevelInfo)objs[1]);
		}
	}


	private void LoadLevel(int worldId, Data.LevelInfo levelInfo)
	{
		// The cast expects the scene registered for EScene.Game to be a GameScene; the level is
		// set on it before the scene change starts.
		GameScene gameScene = (GameScene)MonoSingleton<SceneChanger>.Instance.GetScene(EScene.Game);
		gameScene.Set(levelInfo, false);
		MonoSingleton<SceneChanger>.Instance.ChangeTo(EScene.Game, false);
	}
}
