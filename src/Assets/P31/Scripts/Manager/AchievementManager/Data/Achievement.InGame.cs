/*
 * Base for achievements that follow gameplay. Setup hooks scene loading, so GameLoaded runs when a
 * game or editor scene finishes loading and GameUnloaded when one starts to unload; subclasses
 * attach and detach their session listeners there. Reset removes the scene hooks and calls
 * GameUnloaded, so gameplay listeners are dropped as well.
 */
using UnityEngine;

namespace Data
{
	public class AchievementIngame : Achievement
	{
		public override void Setup()
		{
			base.Setup();

			MonoSingleton<SceneChanger>.Instance.onSceneLoadingStarted += OnSceneLoadingStarted;
			MonoSingleton<SceneChanger>.Instance.onSceneLoadedCompleted += OnSceneLoadCompleted;
		}

		private void OnSceneLoadingStarted(EScene current, EScene next)
		{
			if (current == EScene.Game || current == EScene.Editor)
				GameUnloaded();
		}

		private void OnSceneLoadCompleted(EScene scene)
		{
			if (scene == EScene.Game || scene == EScene.Editor)
				GameLoaded();
		}

		protected virtual void GameLoaded() {}
		protected virtual void GameUnloaded() {}

		public override void Reset()
		{
			base.Reset();

			if (MonoSingleton<SceneChanger>.Instance != null)
			{
				MonoSingleton<SceneChanger>.Instance.onSceneLoadingStarted -= OnSceneLoadingStarted;
				MonoSingleton<SceneChanger>.Instance.onSceneLoadedCompleted -= OnSceneLoadCompleted;
			}

			GameUnloaded();
		}
	}
}
