using UnityEngine;
using Heyzap;
using UnityEngine.UI;

public class UIFormAds : UIForm {

    [SerializeField]
    [Header("Buttons")]
    private Button   showMediationButton            = null;
    [SerializeField]
    private Button   fetchInterstitialButton        = null;
    [SerializeField]
    private Button   showInterstitialButton         = null;

    [Header("Publisher ID")]
    //You need to provide your Publisher ID
    [SerializeField]
    private string   publisherId;


    // Use this for initialization
    protected override void Start() {
        base.Start();

        // The SDK is started before any listener is added, so no button can call into it before
        // initialisation.
        HeyzapAds.Start(publisherId, 1);

        //Setup listeners for Test Suite and Ad SDK Buttons
        showMediationButton.onClick.AddListener(HeyzapAds.ShowMediationTestSuite);
        // Fetch and Show wrap the static calls so they fit the button's parameterless listener.
        fetchInterstitialButton.onClick.AddListener(Fetch);
        showInterstitialButton.onClick.AddListener(Show);
    }

    void Fetch() {
        HZInterstitialAd.Fetch();
    }

    void Show() {
        HZInterstitialAd.Show();
    }
}
