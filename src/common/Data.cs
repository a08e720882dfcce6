/*
 * Loads JSON text assets from the Resources folder Data and deserializes them into objects of the
 * requested type. For type Unit and id 3, Get reads Data/Unit/Unit3, since Resources paths take no
 * extension, and returns default when that asset is absent. GetAll reads every text asset in
 * Data/Unit. Each asset is unloaded after it is parsed.
 */
using FFJson;
using UnityEngine;

namespace DataStructure
{
	public static class Data
	{
		private const string dataPath = "Data/";
		private const string extension = ".txt";

		public static T Get<T>(int id) where T : new()
		{
			string path = GetPath<T>(id, false);
			TextAsset dataAsset = Resources.Load<TextAsset>(path);
			T data = default(T);
			if (dataAsset != null)
			{
				data = Json.Deserialize<T>(dataAsset.text);
				Resources.UnloadAsset(dataAsset);
			}

			return data;
		}

		public static T[] GetAll<T>() where T : new()
		{
			string path = GetPath<T>();
			TextAsset[] dataAssets = Resources.LoadAll<TextAsset>(path);

			T[] data = new T[dataAssets.Length];
			for (int i = 0; i < dataAssets.Length; i++)
			{
				data[i] = Json.Deserialize<T>(dataAssets[i].text);
				Resources.UnloadAsset(dataAssets[i]);
			}

			return data;
		}

		private static string GetPath<T>()
		{
			return dataPath + typeof(T).Name;
		}

		private static string GetPath<T>(int id, bool includeExtension = true)
		{
			string typeName = typeof(T).Name;
			string path = dataPath + typeName + "/" + typeName + id.ToString();

			if (includeExtension)
			{
				path += extension;
			}

			return path;
		}

		/// <summary>
		/// Keeps the .txt extension, since it names a file on disk rather than a Resources path.
		/// </summary>
		private static string GetAbsolutePath<T>(int id)
		{
			string path = GetPath<T>(id);
			return Application.dataPath + "/Resources/" + path;
		}
	}
}
