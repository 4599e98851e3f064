/*
 * Health bar that picks up the local player whenever it has no entity.
 */
using UnityEngine;

public class PlayerHealthBar : EntityHealthBar {
    public override void Update() {
        if (m_entity == null) {
            m_entity = Main.getInstance().getLocalPlayer();
        }

        base.Update();
    }
}
