using UnityEngine;

namespace Data {
  /// <summary>
  /// Stickman survive.
  /// </summary>
  [System.Serializable]
  public class ObjectiveSurvive : Data.Objective {
  }
}
