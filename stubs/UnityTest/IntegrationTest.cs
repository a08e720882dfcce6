// Stand-in for Unity Test Tools' integration test API: results are written to the log and kept in IntegrationTest.Results.
using System.Collections.Generic;
using UnityEngine;

namespace UnityTest
{
	public class TestComponent : MonoBehaviour
	{
		public float timeout = 5f;
	}

	public static class IntegrationTest
	{
		public struct Result
		{
			public string name;
			public bool passed;
			public string reason;
		}

		public static readonly List<Result> Results = new List<Result>();

		public static void Pass(GameObject go) { Record(go, true, null); }
		public static void Fail(GameObject go, string reason = null) { Record(go, false, reason); }

		static void Record(GameObject go, bool passed, string reason)
		{
			Results.Add(new Result { name = go.name, passed = passed, reason = reason });
			Debug.Log("IntegrationTest " + (passed ? "passed: " : "failed: ") + go.name + (reason == null ? "" : " (" + reason + ")"));
		}
	}
}
