/*
 * Two-part narrator tutorial shown when energy is out and free energy can still be granted.
 * DoTutorial waits for the loading screen to close, then moves the narrator form just above the
 * base form and shows the first line. It then opens the energy shop and shows the second line.
 * Finally it puts the narrator back and calls Stop.
 */
using System.Collections;
using UnityEngine;

public class UITutorialLongEnergy : UITutorial
{
    [Header("Free")]
    [SerializeField]
    private string narratorFreeLongText1 = "NPC_ENERGY_FREE_P1";
    [SerializeField]
    private string narratorFreeLongText2 = "NPC_ENERGY_FREE_P2";
    [SerializeField]
    private float narratorFreeHideTime = 10f;

    /////////////////////////////////////////////////////////////////////

    public override bool Play()
    {
        // The manager's check includes this tutorial, so calling Play again while it runs also
        // returns false.
        if (MonoSingleton<UITutorialManager>.Instance.IsPlaying() == true) return false;

        // Starts only with zero energy and a free-energy count below the configured limit.
        if (MonoSingleton<Energy>.Instance.Value > 0 || Prefs.GetFreeEnergyCount() >= DataStorage.Configuration.EnergyFreeCount) return false;

        var uiEnergy = MonoSingleton<UIManager>.Instance.GetForm<UIFormShopEnergy>();
        for (var i = 0; i < uiEnergy.ShowModifiers.Length; i++)
        {
            // Resets the shop's show modifiers before the sequence opens the shop.
            uiEnergy.ShowModifiers[i].modifier.Reset();
        }

        return base.Play();
    }

    protected override IEnumerator DoTutorial()
    {
        yield return StartCoroutine(base.DoTutorial());

        // Waiting for UI loading is complete!
        while (LoadingScreenPlay.Instance != null && LoadingScreenPlay.Instance.gameObject.activeSelf)
        {
            yield return null;
        }

        var uiNpc = MonoSingleton<UIManager>.Instance.GetForm<UIFormNarrator>();
        var rt = uiNpc.GetComponent<RectTransform>();
        var parentRt = rt.parent as RectTransform;
        // The original parent and index are saved so the narrator can be returned afterwards.
        int siblingIndex = rt.GetSiblingIndex();

        var uiBase = MonoSingleton<UIManager>.Instance.GetForm<UIFormBase>();
        var rtBase = uiBase.GetRepositionTransform();
        if( rtBase == null ){
            rtBase = uiBase.transform as RectTransform;
        }
        int otherSiblingIndex = rtBase.GetSiblingIndex();

        rt.SetParent(rtBase.parent, false);
        rt.localScale = Vector3.one;
        // Reparenting without keeping the world position and placing the narrator right after the
        // base form's transform draws it over that form.
        rt.SetSiblingIndex(otherSiblingIndex + 1);

        // Narrator Start
        var packedText = string.Empty;
        if (!Localization.TryGet(narratorFreeLongText1, out packedText))
        {
            // Falls back to the raw key when localization has no entry.
            packedText = narratorFreeLongText1;
        }
        uiNpc.Show(ENarrator.Tutorial, packedText, true, narratorFreeHideTime);
        while (uiNpc.IsVisible) yield return null;

        var ui = MonoSingleton<UIManager>.Instance.GetForm<UIFormShopEnergy>();
        ui.SetVisibility(true);

        packedText = string.Empty;
        if (!Localization.TryGet(narratorFreeLongText2, out packedText))
        {
            packedText = narratorFreeLongText2;
        }
        uiNpc.Show(ENarrator.Tutorial, packedText, true, narratorFreeHideTime);
        while (uiNpc.IsVisible) yield return null;

        // Restores the saved parent, scale and index.
        rt.SetParent(parentRt, false);
        rt.localScale = Vector3.one;
        rt.SetSiblingIndex(siblingIndex);

        Stop();
    }
}
