/*
 * Keeps a single-selection grid in step with the Photon server region. Enabling selects the
 * current region's index, and choosing a different entry writes that index back as the new region.
 */
using UnityEngine;

[RequireComponent(typeof(SingleSelectionGrid))]
public class RegionSelectionGrid : MonoBehaviour {

    public Popup m_changingMasterPopup;

    private SingleSelectionGrid m_grid;

    void Awake () {
        m_grid = GetComponent<SingleSelectionGrid>();
        m_grid.selectionListener += onSelectionChanged;
	}

    void OnEnable() {
        m_grid.SelectedID = (int)PhotonNetwork.PhotonServerSettings.Region;
        
    }

    private void onSelectionChanged(SingleSelectionGrid a_grid, int a_newSelection, int a_oldSelection) {
        if(a_newSelection != a_oldSelection) {
            PhotonNetwork.PhotonServerSettings.setRegion((CloudServerRegion)a_newSelection);
        }
    }
}
