/*
 * Integration test that cycles through every equipment item of the chosen type. It loads each item
 * onto the player object, lets it play for a set time, then tears it down, and passes once all
 * items have been shown. Items run in ascending Id order, and the other slot keeps its default
 * weapon or outfit. The test timeout is scaled to the item count.
 */
using System;
using System.Collections;
using Data;
using UnityEngine;
using UnityTest;

public class ITEquipment : MonoBehaviour 
{
	[SerializeField][Header("Root")] private Transform rootTransform;
	[SerializeField] private PostPlayerObject postLoader;

	[PAEquipment(EEquipmentType.Weapon, false)]
	[SerializeField][Header("Default Equipment")] private int defaultWeaponId;

	[PAEquipment(EEquipmentType.Outfit, false)]
	[SerializeField] private int defaultOutfitId;

	[SerializeField][Header("Options")] private EEquipmentType equipmentType;
	[SerializeField] private float inspectionTimePerOutfit = 3f;
	
	
	
	private void Start()
	{
		StartCoroutine(RunTest());
	}

	private IEnumerator RunTest()
	{
		DataStorage.Load();
		
		Equipment[] arr = DataStorage.Equipment.GetArray(equipmentType, false);
		ArrayUtility.Sort(arr, delegate(Equipment e0, Equipment e1)
		{
			return e0.Id.CompareTo(e1.Id);
		});

		TestComponent tc = GetComponent<TestComponent>();
		// Gives each item inspectionTimePerOutfit plus 4 seconds spare; 10 items at 3 seconds give
		// 34.
		tc.timeout = arr.Length * inspectionTimePerOutfit + 4f;

		for(int i = 0; i < arr.Length; i++)
		{
			Equipment equipment = arr[i];

			// Only the slot matching equipmentType changes; the other keeps its default id.
			int outfitId = equipmentType == EEquipmentType.Outfit ? equipment.Id : defaultOutfitId;
			int weaponId = equipmentType == EEquipmentType.Weapon ? equipment.Id : defaultWeaponId;

			// Waits for the loader's setup coroutine to finish before the unit is looked up.
			yield return StartCoroutine(postLoader.Setup(0, outfitId, weaponId));

			UnitController redbeardController = postLoader.GetComponentInChildren<UnitController>();
			redbeardController.SetPlayState(EPlayState.Playing, ELocked.None);

			yield return new WaitForSeconds(inspectionTimePerOutfit);

			// Every behaviour on the loader object except PostPlayerObject is destroyed before the
			// next item is loaded.
			MonoBehaviour[] behaviours = postLoader.gameObject.GetComponents<MonoBehaviour>();

			for(int j = 0; j < behaviours.Length; j++)
			{
				if(behaviours[j] is PostPlayerObject)
					continue;
				
				Destroy(behaviours[j]);
			}
			
			// Destroy takes effect at the end of the frame, so the loop yields after each call and
			// rechecks; without the yield the child count would never drop.
			while(rootTransform.childCount != 0)
			{
				Destroy(rootTransform.GetChild(0).gameObject);
				yield return null;
			}

			yield return null;
		}
		
		IntegrationTest.Pass(gameObject);
	}
}
