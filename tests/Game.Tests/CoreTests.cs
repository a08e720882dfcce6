/*
 * Checks that Pool hands out separate active clones of a registered original, counts them as used,
 * and hands a returned, deactivated one out again.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class CoreTests
{
	public CoreTests()
	{
		Host.Reset();
		Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N"));
	}

	[Fact]
	public void PoolHandsOutClonesAndTakesThemBack()
	{
		var original = new GameObject("Unit").AddComponent<MonoPoolable>();
		int key = Pool.Create(original, 2);

		var first = Pool.Get<MonoPoolable>(key);
		var second = Pool.Get<MonoPoolable>(key);
		// The pool is created with 2, yet a third Get still yields a clone rather than the
		// original, and three are then counted as used.
		var third = Pool.Get<MonoPoolable>(key);
		Assert.NotSame(first, second);
		Assert.NotSame(original, third);
		Assert.True(first.gameObject.activeSelf);
		Assert.Equal(3, Pool.GetAllUsed<MonoPoolable>().Length);

		Pool.Return(second);
		Assert.False(second.gameObject.activeSelf);
		Assert.Equal(2, Pool.GetAllUsed<MonoPoolable>().Length);
		Assert.Same(second, Pool.Get<MonoPoolable>(key));
		Pool.Clear();
	}
}
