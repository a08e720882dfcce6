using System.Text;
using UnityEngine;
using UnityEngine.UI;

// The renderer's stand-in: prints what a player would see of the UI, as text.
public static class Screens
{
	public static string Print()
	{
		var sb = new StringBuilder();
		foreach (var root in Host.Roots)
			if (root.activeInHierarchy && root.GetComponentInChildren<Canvas>() != null)
				Walk(root.transform, sb, 0);
		return sb.Length == 0 ? "(nothing on screen)\n" : sb.ToString();
	}

	private static void Walk(Transform t, StringBuilder sb, int depth)
	{
		var canvas = t.GetComponent<Canvas>();
		if (!t.gameObject.activeInHierarchy || canvas != null && !canvas.enabled) return;
		var form = t.GetComponent<UIForm>();
		if (form != null)
		{
			sb.Append(' ', depth * 2).Append("[").Append(form.GetType().Name).Append("] ").Append(Path(t)).Append('\n');
			depth++;
		}
		var text = t.GetComponent<Text>();
		var selectable = t.GetComponent<Selectable>();
		if (selectable != null)
			sb.Append(' ', depth * 2).Append(selectable.GetType().Name.ToLowerInvariant()).Append(' ').Append(Path(t))
				.Append(selectable.IsInteractable() ? "" : " (inactive)").Append(Label(t)).Append('\n');
		else if (text != null && !string.IsNullOrEmpty(text.text) && t.GetComponentInParent<Selectable>() == null)
			sb.Append(' ', depth * 2).Append('"').Append(text.text.Replace("\n", " ")).Append('"').Append('\n');
		for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), sb, depth);
	}

	private static string Label(Transform t)
	{
		var input = t.GetComponent<InputField>();
		if (input != null) return " \"" + input.text.Replace("\n", " ") + "\"";
		var text = t.GetComponentInChildren<Text>();
		return text != null && !string.IsNullOrEmpty(text.text) ? " \"" + text.text.Replace("\n", " ") + "\"" : "";
	}

	public static string Path(Transform t)
	{
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name + Index(t);
	}

	// Active siblings of the same name each get their index, as 'click' finds them.
	private static string Index(Transform t)
	{
		int index = 0, same = 0;
		for (int i = 0; i < t.parent.childCount; i++)
		{
			var s = t.parent.GetChild(i);
			if (s.name != t.name || !s.gameObject.activeInHierarchy) continue;
			if (s == t) index = same;
			same++;
		}
		return same > 1 ? "[" + index + "]" : "";
	}

	public static string Tree(GameObject start)
	{
		var sb = new StringBuilder();
		if (start != null) Tree(start.transform, sb, 0);
		else foreach (var root in Host.Roots) Tree(root.transform, sb, 0);
		return sb.ToString();
	}

	private static void Tree(Transform t, StringBuilder sb, int depth)
	{
		sb.Append(' ', depth * 2).Append(t.name).Append(t.gameObject.activeSelf ? "" : " (inactive)").Append(" :");
		foreach (var c in t.gameObject.GetComponents<Component>())
			if (!(c is Transform)) sb.Append(' ').Append(c.GetType().Name);
		if (!(t is RectTransform)) sb.Append(" @ ").Append(t.position.x.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture))
			.Append(',').Append(t.position.y.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
		sb.Append('\n');
		for (int i = 0; i < t.childCount; i++) Tree(t.GetChild(i), sb, depth + 1);
	}
}
