/*
 * Lists the allowed screen resolutions as grid buttons and stores the picked one in
 * Options.CurrentResolution.
 */
using System;
using UnityEngine;

public class ResolutionDropdown : SingleSelectionGrid {
    public const string RESOLUTION_FORMAT_EXPRESION = "resolution_format";

    public override int SelectedID {
        get { return base.SelectedID; }
        // Any value above -1 indexes resolutions, so selecting entry 2 sets
        // Options.CurrentResolution to resolutions[2], while -1 leaves it unchanged.
        set {
            base.SelectedID = value;
            if (value > -1){
                Options.CurrentResolution = resolutions[SelectedID];
            }
        }
    }

    private static string resolutionFormat;
    private Resolution[] resolutions;

    public void Start() {
        if(resolutions == null) {
            loadResolutions();
        }
    }

    private void loadResolutions() {
        resolutions = Options.getAllAllowedResolutions();
        ButtonCount = resolutions.Length;
        setButtonsText(resolutions.convert(resolutionToString));
        // Preselects the entry equal to the current resolution, using the same indices as the
        // button labels.
        SelectedID = resolutions.getIndexOfFirst((x) => x.Equals(Options.CurrentResolution));

    }

    private string resolutionToString(Resolution res) {
        // The format is fetched once and kept in a static field that all instances share.
        if(resolutionFormat == null) {
            resolutionFormat = LanguageManager.Instance.getExpression(RESOLUTION_FORMAT_EXPRESION);
        }
        return string.Format(resolutionFormat, res.width, res.height);
    }
}
