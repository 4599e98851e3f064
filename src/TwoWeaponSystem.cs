using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The left and right weapon of a player. On the master it fires the weapon whose button is down (Fire1: left,
/// Fire2: right) at the player's aim point; automatic weapons keep firing while the button is held.
/// </summary>
public class TwoWeaponSystem : Photon.MonoBehaviour
{
    private Weapon m_left;
    private Weapon m_right;
    private bool m_leftHeld;
    private bool m_rightHeld;
    private bool m_inputEnabled;

    /// <summary>
    /// Whether the weapons react to the player's buttons.
    /// </summary>
    public bool InputEnabled
    {
        set
        {
            m_inputEnabled = value;
            if (!value)
                m_leftHeld = m_rightHeld = false;
        }
    }

    /// <summary>
    /// The weapon in the left hand (null if none).
    /// </summary>
    public Weapon getLeft()
    {
        return m_left;
    }

    /// <summary>
    /// The weapon in the right hand (null if none).
    /// </summary>
    public Weapon getRight()
    {
        return m_right;
    }

    /// <summary>
    /// The left and the right weapon (either may be null).
    /// </summary>
    public IEnumerable<Weapon> getActiveWeapons()
    {
        return new Weapon[] { m_left, m_right };
    }

    /// <summary>
    /// Puts a weapon in the player's right or left hand, replacing the one held there. On the master the weapon
    /// gets the player as its owner and the other clients equip it too.
    /// </summary>
    public void equipWeapon(Weapon a_weapon, bool a_rightHand)
    {
        if (a_weapon == null)
            return;
        Player player = GetComponent<Player>();
        if (PhotonNetwork.isMasterClient)
        {
            a_weapon.setOwningPlayer(player);
            photonView.RPC("equipWeaponFromId", PhotonTargets.Others, a_weapon.photonView.viewID, a_rightHand);
        }

        Weapon old = a_rightHand ? m_right : m_left;
        if (old != a_weapon)
            removeWeapon(old);
        if (a_rightHand)
            m_right = a_weapon;
        else
            m_left = a_weapon;

        a_weapon.transform.parent = transform;
        a_weapon.transform.localPosition = player.m_shootPoint;
        a_weapon.transform.localRotation = Quaternion.identity;
    }

    [RPC]
    private void equipWeaponFromId(int a_viewId, bool a_rightHand)
    {
        PhotonView view = PhotonView.Find(a_viewId);
        if (view == null)
            Debug.LogError("Found no weapon with view id " + a_viewId + " for " + name, this);
        else if (view.GetComponent<Weapon>() != null)
            equipWeapon(view.GetComponent<Weapon>(), a_rightHand);
        else
            view.GetOrAddComponent<WeaponScriptAdder>().queueEquip(this, a_rightHand);
    }

    /// <summary>
    /// Drops both weapons; the master destroys them. With a_network the master tells the other clients too.
    /// </summary>
    [RPC]
    public void unequipAllWeapons(bool a_network)
    {
        if (a_network && PhotonNetwork.isMasterClient)
            photonView.RPC("unequipAllWeapons", PhotonTargets.Others, false);
        removeWeapon(m_left);
        removeWeapon(m_right);
        m_left = m_right = null;
        m_leftHeld = m_rightHeld = false;
    }

    /// <summary>
    /// Called when the player is enabled (spawned): buttons still held go on firing.
    /// </summary>
    public void onPlayerEnabled()
    {
        PlayerInputs inputs = GetComponent<PlayerInputs>();
        m_leftHeld = inputs != null && inputs.isButtonDown(PlayerInputs.Button.Fire1);
        m_rightHeld = inputs != null && inputs.isButtonDown(PlayerInputs.Button.Fire2);
    }

    /// <summary>
    /// Listens to the player's buttons: a press fires the weapon of that hand.
    /// </summary>
    public void onButtonStateChange(PlayerInputs.Button a_button, bool a_down)
    {
        if (a_button == PlayerInputs.Button.Fire1)
        {
            m_leftHeld = a_down && m_inputEnabled;
            if (m_leftHeld)
                fire(m_left);
        }
        else if (a_button == PlayerInputs.Button.Fire2)
        {
            m_rightHeld = a_down && m_inputEnabled;
            if (m_rightHeld)
                fire(m_right);
        }
    }

    /// <summary>
    /// Keeps firing automatic weapons while their button is held.
    /// </summary>
    public void Update()
    {
        if (m_leftHeld && m_left != null && m_left.IsAutomatic)
            fire(m_left);
        if (m_rightHeld && m_right != null && m_right.IsAutomatic)
            fire(m_right);
    }

    private void OnPhotonPlayerConnected(PhotonPlayer a_player)
    {
        if (PhotonNetwork.isMasterClient)
        {
            if (m_left != null)
                photonView.RPC("equipWeaponFromId", a_player, m_left.photonView.viewID, false);
            if (m_right != null)
                photonView.RPC("equipWeaponFromId", a_player, m_right.photonView.viewID, true);
        }
    }

    /// <summary>
    /// Shoots the weapon from the player's shoot point towards the player's aim point (only the master shoots;
    /// the weapon tells the other clients).
    /// </summary>
    private void fire(Weapon a_weapon)
    {
        if (!m_inputEnabled || a_weapon == null || !PhotonNetwork.isMasterClient)
            return;
        Player player = GetComponent<Player>();
        Vector2 source = transform.TransformPoint(player.m_shootPoint);
        Vector2 target = player.getInputs().getMousePosition();
        a_weapon.aimAndShoot(source, GameMathHelper.getInstance().getDirection(target - source));
    }

    private void removeWeapon(Weapon a_weapon)
    {
        if (a_weapon == null)
            return;
        a_weapon.transform.parent = null;
        if (PhotonNetwork.isMasterClient)
            PhotonNetwork.Destroy(a_weapon.photonView);
    }
}
