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
		if (!t.gameObject.activeInHierarchy) return;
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
		var text = t.GetComponentInChildren<Text>();
		return text != null && !string.IsNullOrEmpty(text.text) ? " \"" + text.text.Replace("\n", " ") + "\"" : "";
	}

	public static string Path(Transform t)
	{
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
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
