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
		}

		public static readonly List<Result> Results = new List<Result>();

		public static void Pass(GameObject go) { Record(go, true); }

		static void Record(GameObject go, bool passed)
		{
			Results.Add(new Result { name = go.name, passed = passed });
			Debug.Log("IntegrationTest " + (passed ? "passed: " : "failed: ") + go.name);
		}
	}
}
