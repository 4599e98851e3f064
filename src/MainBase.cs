using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Mainbase functionality.
/// </summary>
public class MainBase : Photon.MonoBehaviour {
	/// <summary>
	/// The name of the shader paramenter.
	/// </summary>
	public const string CHARGE_PARAM = "_health";
	public const string FLASH_PARAM = "_flash";

	public delegate void coreAddedDel(Player player, MainBase mainBase, int numberOfCores, float chargeAmount);
	public coreAddedDel coreListener;

	[SerializeField]
	private float m_maxCharge;

	[SerializeField]
	private float m_chargePerCore;

	public float flashSpeed = 2.0f;
	public float chargeSpeed = 1.0f;

	public float chargePerBuilding = 1.0f;

	private float m_currentCharge;

	public Renderer shaderRenderer;

	private float visualFlash = 0.0f;

	public Team team;

	private SiegeMode mode;

	public void Awake() {
		setParam(CHARGE_PARAM, getRelativeCharge());
	}

	///<summary>
	///Serializes the current charge of the mainbase.
	///</summary>
	///<param name="a_stream">
	///The stream used for syncronization.
	///</param>
	///<param name="a_pmi">
	///Information about the message.
	///</param>
	private void OnPhotonSerializeView(PhotonStream a_stream, PhotonMessageInfo a_pmi) {
		// The same call writes on the sending side and reads on the receiving side, depending on
		// the stream direction.
		a_stream.Serialize(ref m_currentCharge);
	}

	///<summary>
	///Returns the charge as is.
	///</summary>
	///<returns>
	///The current charge.
	///</returns>
	public float getCurrentCharge() {
		return m_currentCharge;
	}

	///<summary>
	///Returns the charge as a ratio of the maximum charge (between 0.0 and 1.0).
	///</summary>
	///<returns>
	///The relative charge.
	///</returns>
	public float getRelativeCharge() {
		// A max of zero or less yields 0 rather than a division result.
		return m_maxCharge <= 0f ? 0f : m_currentCharge / m_maxCharge;
	}

	///<summary>
	///Returns true if the mainbase is fully charged, otherwise false.
	///</summary>
	///<returns>
	///True if the charge is greater than or equal to the max charge, otherwise false.
	///</returns>
	public bool isFullyCharged() {
		return m_currentCharge >= m_maxCharge;
	}

	///<summary>
	///Returns the charge value as a percentage.
	///</summary>
	///<returns>
	///The charge as a percentage.
	///</returns>
	public float getChargeAsPercentage() {
		return (m_currentCharge / m_maxCharge) * 100f;
	}

	/// <summary>
	/// Returns the time in seconds until the max charge level is reached.
	/// If already charged the time is zero.
	/// </summary>
	/// <returns>
	/// The time until charged.
	/// </returns>
	public float getTimeUntilCharged() {
		if (m_currentCharge >= m_maxCharge) {
			return 0f;
		}
		if (chargeSpeed <= 0f) {
			return float.PositiveInfinity;
		}
		// For example, max 100, current 40 and chargeSpeed 2 give 30 seconds.
		return (m_maxCharge - m_currentCharge) / chargeSpeed;
	}

	/// <summary>
	/// Adds the given number of cores to the current charge and gives a huge flash
	/// effect to show its adding.
	/// This should only be called on the server.
	/// </summary>
	/// <returns>
	/// True if the cores where added; false if <code>cores == 0</code>
	/// </returns>
	/// <param name="player">
	/// The player that is giving cores.
	/// </param>
	/// <param name="cores">
	/// The amount of cores.
	/// </param>
	public bool giveCores(Player player, int cores) {
		// Charge changes are only accepted on the master client; other clients get the value
		// through OnPhotonSerializeView.
		if(!PhotonNetwork.isMasterClient) {
			throw new InvalidOperationException("This is only allowed on server");
		}

		if(cores < 0) {
			throw new ArgumentException();
		}
		if(cores == 0) {
			return false;
		}

		// Only alive buildings of this base's team count. With 2 cores, m_chargePerCore 5,
		// chargePerBuilding 1 and 3 alive buildings, the total is 2 * (5 + 3) = 16.
		var aliveBuildings = (team == Team.Cube ? mode.getCubeBuildings() : mode.getPrismBuildings()).Count(x => !x.getIsDeadOrInactive());
		var totalChargeAmount = cores * (m_chargePerCore + (chargePerBuilding * aliveBuildings));

		// setCharge clamps the result, so a value past m_maxCharge is capped. The listener still
		// receives the unclamped amount.
		this.setCharge(m_currentCharge + totalChargeAmount);
		if(coreListener != null) {
			coreListener(player, this, cores, totalChargeAmount);
		}
		// Sent to all targets, including this client, so the flash also plays locally.
		photonView.RPC("flash", PhotonTargets.All);

		return true;
	}

	public void setCharge(float charge) {
		m_currentCharge = Mathf.Clamp(charge, 0f, m_maxCharge);
	}

	[RPC]
	public void flash() {
		visualFlash = 1.0f;
		setParam(FLASH_PARAM, visualFlash);
	}

	public void Update() {
		if(visualFlash != 0) {
			// The flash decays linearly from 1 to 0; with flashSpeed 2 it lasts 0.5 seconds.
			visualFlash = Mathf.Max(0f, visualFlash - (flashSpeed * Time.deltaTime));
			setParam(FLASH_PARAM, visualFlash);
		}

		// Resolved lazily because Main sets its game mode only in readyMainForUse, which may come
		// after this object's Awake.
		if (mode == null) {
			Main m = Main.getInstance();
			if (m != null) {
				if (m.getCurrentGameMode() is SiegeMode) {
					mode = m.getCurrentGameMode() as SiegeMode;
				} else {
					throw new NotImplementedException();
				}
			}
		}

		if (mode != null && mode.CurrentGameStatus == GameStatus.Started) {
			setCharge(m_currentCharge + chargeSpeed * Time.deltaTime);
			setParam(CHARGE_PARAM, getRelativeCharge());
		}
	}

	public void OnDestroy() {
		if(shaderRenderer != null && shaderRenderer.material != null) {
            // Reading .material gives this renderer its own material instance, which is not freed
            // with the object, so it is destroyed here.
            DestroyImmediate(shaderRenderer.material);
        }
	}

	/// <summary>
	/// Sets the paramater with the specified name to the given value to make the different
	/// visual effects appear.
	/// </summary>
	/// <param name="paramName">
	/// The name of the paramater to set.
	/// </param>
	/// <param name="value">
	/// The value to set the paramater to.
	/// </param>
	private void setParam(string paramName, float value) {
		// Falls back to this object's renderer once and caches it in shaderRenderer.
		if((shaderRenderer ?? (shaderRenderer = renderer)) != null && shaderRenderer.material != null) {
			shaderRenderer.material.SetFloat(paramName, value);
		}
	}
}
