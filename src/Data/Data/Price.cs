using UnityEngine;

namespace Data {
  /// <summary>
  /// Price of item.
  /// </summary>
  [System.Serializable]
  public class Price {
    [SerializeField]
    private int _softPrice = 0;
    
    [PAColor(0.8f,1.0f,0.8f)]
    [SerializeField]
    private int _hardPrice = 0;

    /// <summary>
    /// Soft price.
    /// </summary>
    public int Soft {
      get { return this._softPrice; }
    }

    /// <summary>
    /// Hard price.
    /// </summary>
    public int Hard {
      get { return this._hardPrice; }
    }

    /// <summary>
    /// Get price by type.
    /// </summary>
    public int Get( ECurrencyType type ) {
      switch ( type ) {
        case ECurrencyType.Soft: {
            return this._softPrice;
          }
        // Every type other than Soft returns the hard price.
        default: {
            return this._hardPrice;
          }
      }
    }

    /// <summary>
    /// Check item can affordable or not.
    /// </summary>
    public bool IsAffordable( int currentSoft, int currentHard ) {
      // Both currencies must cover the price. For example, soft 100 and hard 5 against holdings of
      // 150 and 4 is not affordable.
      if ( this._softPrice > currentSoft || this._hardPrice > currentHard ) {
        return false;
      }
      return true;
    }
  }
}
