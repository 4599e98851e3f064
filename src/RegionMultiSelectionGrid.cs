/*
 * On connecting to Photon, marks as selected the grid entry whose index equals the configured
 * server region.
 */
using UnityEngine;

[RequireComponent(typeof (MultiSelectionGrid))]
public class RegionMultiSelectionGrid : MonoBehaviour {

    private MultiSelectionGrid m_grid;

    void Awake () {
        m_grid = GetComponent<MultiSelectionGrid>();
	}

    void OnConnectedToPhoton() {
        m_grid.setSelection((int)PhotonNetwork.PhotonServerSettings.Region, true);
    }
}
