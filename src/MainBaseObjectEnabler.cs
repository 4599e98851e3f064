using UnityEngine;

/// <summary>
/// Used to enable Game Objects at specific Main Base charge intervals.
/// </summary>
public class MainBaseObjectEnabler : MonoBehaviour {
	/// <summary>
	/// The team the main base belongs to.
	/// </summary>
	public Team m_mainBaseTeam;
	/// <summary>
	/// The charge percentages at which to enable game objects.
	/// </summary>
	public float[] m_chargePercentages;
	/// <summary>
	/// The game objects to enable at the corresponding chare percentage.
	/// </summary>
	public GameObject[] m_objectsToEnable;

	/// <summary>
	/// The next level of charge.
	/// </summary>
	private int m_nextLevel = 0;

	/// <summary>
	/// Gets the main base.
	/// </summary>
	/// <value>
	/// The main base.
	/// </value>
	public MainBase MainBase { get; private set; }

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake() {
		// Destroy is deferred until the end of the frame, so the lookup below still runs after
		// this call.
		if(m_chargePercentages.Length == 0 || m_mainBaseTeam == Team.None) {
			Destroy(this);
		}
		if(MainBase == null) {
			findMainBase();
		}
		if(MainBase == null) {
			Debug.Log("Could not find a main base for cannon \"" + name + "\", no main base found for the team \"" + m_mainBaseTeam + "\"");
			Destroy(this);
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update() {
		// Checking stops for good once every object has been enabled.
		if(m_chargePercentages != null && m_objectsToEnable != null && m_nextLevel < m_objectsToEnable.Length) {
			checkIfShouldEnable();
		}
	}

	/// <summary>
	/// Finds a main base matching the <see cref="Team"/> of this object.
	/// </summary>
	/// <returns>
	/// True if a main base is found; otherwise, false.
	/// </returns>
	public bool findMainBase() {
		MainBase[] mainBases = FindObjectsOfType<MainBase>();
		foreach(MainBase mainBase in mainBases) {
			if(mainBase.team == m_mainBaseTeam) {
				MainBase = mainBase;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Checks the charge level and enables the next <see cref="GameObject"/> to enable if
	/// its charge limit has been reached.
	/// </summary>
	private void checkIfShouldEnable() {
		// Thresholds must be ascending and index-aligned with m_objectsToEnable, and the charge
		// must strictly exceed each one. The recursion lets several levels pass in one frame: with
		// {25, 50} and 60 percent charge, both objects are enabled at once.
		if(m_nextLevel < m_chargePercentages.Length && MainBase.getChargeAsPercentage() > m_chargePercentages[m_nextLevel]) {
			m_objectsToEnable[m_nextLevel].SetActive(true);
			if((++m_nextLevel) < m_objectsToEnable.Length)
				checkIfShouldEnable();
		}
	}
}
