using System.Reflection;
using UnityEngine;
using Xunit;

public class UIFormTests
{
	class TestForm : UIForm
	{
		public int completed;
		public bool lastVisible;

		public void SetModifiers(UIModifier show, UIModifier hide)
		{
			_showModifiers = new[] { new VModifier { modifier = show } };
			_hideModifiers = new[] { new VModifier { modifier = hide } };
		}

		protected override void OnAnimationCompleted(bool visible)
		{
			base.OnAnimationCompleted(visible);
			completed++;
			lastVisible = visible;
		}
	}

	static void Set(object target, System.Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	public UIFormTests()
	{
		Host.Reset();
	}

	[Fact]
	public void FormOpensAndClosesOverItsModifiersDuration()
	{
		new GameObject("UI").AddComponent<UIManager>();
		var go = new GameObject("Form");
		var group = go.AddComponent<CanvasGroup>();
		var fade = go.AddComponent<UICanvasGroupModifier>();
		var shrink = go.AddComponent<UIScaleModifier>();
		Set(fade, typeof(UIModifier), "_duration", 0.5f);
		Set(shrink, typeof(UIModifier), "_duration", 0.5f);
		Set(shrink, typeof(UIScaleModifier), "_to", Vector3.zero);
		var form = go.AddComponent<TestForm>();
		form.SetModifiers(fade, shrink);
		form.SetVisibility(false, true);
		Host.Run(1);
		Assert.False(form.IsVisible);

		var opened = MonoSingleton<UIManager>.Instance.GetForm<TestForm>();
		Assert.Same(form, opened);
		opened.SetVisibility(true);
		Host.RunSeconds(0.25f);
		Assert.True(form.IsVisible && form.IsAnimating());
		Assert.InRange(group.alpha, 0.1f, 0.9f);
		Assert.Equal(0, form.completed);
		Assert.False(form.IsInputEnabled);

		Host.RunSeconds(0.3f);
		Assert.Equal(1, form.completed);
		Assert.True(form.lastVisible && form.IsInputEnabled && !form.IsAnimating());
		Assert.Equal(1f, group.alpha);

		form.Close();
		Host.RunSeconds(0.25f);
		Assert.True(form.IsVisible);
		Assert.InRange(go.transform.localScale.x, 0.1f, 0.9f);
		Host.RunSeconds(0.3f);
		Assert.Equal(2, form.completed);
		Assert.False(form.lastVisible);
		Assert.False(form.IsVisible);
		Assert.Equal(0f, go.transform.localScale.x);
	}
}
