/*
 * Adds a weapon script when the setWeaponScript RPC arrives, then gives the weapon to any
 * two-weapon system and hand that queueEquip stored earlier.
 */
using UnityEngine;

public class WeaponScriptAdder : Photon.MonoBehaviour {
	private TwoWeaponSystem m_queuedSystem;
	private bool m_queuedHand;

	public void queueEquip(TwoWeaponSystem a_tws, bool a_rightHand)
	{
		m_queuedSystem = a_tws;
		m_queuedHand = a_rightHand;
	}

	[RPC]
	public void setWeaponScript(int a_weaponType)
	{
		// The script is set at most once, and any later call only logs an error.
		if(GetComponent<Weapon>() == null)
		{
			Weapon weapon = WeaponCreator.getInstance().setWeaponScript((LoadedWeapon.WeaponTypes)a_weaponType, gameObject);
			if(m_queuedSystem != null)
			{
				m_queuedSystem.equipWeapon(weapon, m_queuedHand);
			}
		}else
		{
			Debug.LogError("setWeaponScript was called, but the weapon has already been set. weapon's name is " + GetComponent<Weapon>().getLuaFileName());
		}
	}
}
